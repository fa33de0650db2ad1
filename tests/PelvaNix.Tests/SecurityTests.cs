using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using SecurityLevel = Wrench_Shared.CEnumerator.SecurityLevel;

namespace PelvaNix.Tests
{
    /// <summary>Job 3, security: ManageSecurity refuses what it cannot store, and says why; an object right it grants is what the run-time check reads back.</summary>
    public class SecurityTests
    {
        [Fact]
        public void ManageSecurityRefusesNoInputAndALevelItDoesNotManage()
        {
            CBaton oBaton = new CBaton();
            DataSet oNone = null;
            Assert.Equal(ReturnCode.Failure, new CSecurity(ref oBaton).ManageSecurity(SecurityLevel.Module, ref oNone));
            Assert.Contains("The security details are missing or name no security level.", oBaton.Messages.Select(x => x.Message));

            oBaton = new CBaton();
            DataSet oInput = new DataSet();
            Assert.Equal(ReturnCode.Failure, new CSecurity(ref oBaton).ManageSecurity(SecurityLevel.Org, ref oInput));
            Assert.Contains("The security details are missing or name no security level.", oBaton.Messages.Select(x => x.Message));

            oBaton = new CBaton();
            Assert.Equal(ReturnCode.Failure, new CSecurity(ref oBaton).ManageSecurity(SecurityLevel.Module, ref oInput));
        }

        /// <summary>A signed-in security handler and a document with a user (ids of this test's range).</summary>
        private static CSecurity SignedIn(int iLoginId, string sUser, out CBaton oBaton)
        {
            oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL>
            {
                new SQL { Query = "INSERT INTO DOC_INFO (IDOC_ID, GENO_KEY, CREATED_BY, DOC_NO, DOC_STATUS) VALUES ({0}, 1, 'ADMIN', {1}, 0)", Parameter = new List<string> { iLoginId.ToString(), "V-DOC-" + iLoginId } },
                new SQL { Query = "INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ({0}, {0})", Parameter = new List<string> { sUser } }
            });
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return new CSecurity(ref oBaton);
        }

        /// <summary>Object security on a document (object type 0) for one user: one right with its value.</summary>
        private static DataSet Grant(CSecurity oSecurity, int iDocId, string sUser, CEnumerator.Document.Security eRight, int iValue)
        {
            DataSet oInput = oSecurity.GetSchemaManageObjectSecurity();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, iDocId, 0, 0);
            oInput.Tables["INPUT_USERS"].Rows.Add(1, sUser);
            oInput.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, (int)eRight, iValue);
            return oInput;
        }

        [Fact]
        public void ObjectRightGrantedToAUserIsReadBackByTheDocumentCheck()
        {
            CSecurity oSecurity = SignedIn(9950, "V.SEC.ALLOW", out CBaton oBaton);
            DataSet oInput = Grant(oSecurity, 9950, "V.SEC.ALLOW", CEnumerator.Document.Security.Delete, 1);
            Assert.True(oSecurity.ManageSecurity(SecurityLevel.Object, ref oInput) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(x => x.Message)));

            Assert.Equal(CEnumerator.SecurityAccess.Allow, oSecurity.CheckSecurity(CEnumerator.Objects.Document, 9950, CEnumerator.Document.Security.Delete, "V.SEC.ALLOW"));
        }

        [Fact]
        public void ObjectRightDeniedToAUserRefusesTheDocumentCheckWithAMessage()
        {
            CSecurity oSecurity = SignedIn(9951, "V.SEC.DENY", out CBaton oBaton);
            DataSet oInput = Grant(oSecurity, 9951, "V.SEC.DENY", CEnumerator.Document.Security.Delete, 0);
            Assert.True(oSecurity.ManageSecurity(SecurityLevel.Object, ref oInput) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(x => x.Message)));

            int iMessages = oBaton.Messages.Count;
            Assert.Equal(CEnumerator.SecurityAccess.Deny, oSecurity.CheckSecurity(CEnumerator.Objects.Document, 9951, CEnumerator.Document.Security.Delete, "V.SEC.DENY"));
            Assert.True(oBaton.Messages.Count > iMessages);
        }

        [Fact]
        public void ObjectTypeCheckWithNoRuleRefusesWithAMessageInsteadOfThrowing()
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(8000), ref bIdle));
            CSecurity oSecurity = new CSecurity(ref oBaton);

            // No object id: the object-type (Org level) check; the workflow type has no right mapped at that level.
            Assert.Equal(CEnumerator.SecurityAccess.Deny, oSecurity.CheckSecurity(CEnumerator.Objects.WorkflowTeamMaster, -1, CEnumerator.Workflow.Security.Create, "W.SEC.NORULE"));
            Assert.NotEmpty(oBaton.Messages);
        }
    }
}
