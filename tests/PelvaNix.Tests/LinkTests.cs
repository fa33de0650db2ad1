using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using Link = Wrench_Shared.CEnumerator.Link;
using Objects = Wrench_Shared.CEnumerator.Objects;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Job 7: links that share documents, made and read back through CUtility as the host calls it.</summary>
    public class LinkTests
    {
        internal static CUtility SignedIn(int iLoginId, out CBaton oBaton)
        {
            oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return new CUtility(ref oBaton);
        }

        /// <summary>A document with its main file, and the create-link input for it.</summary>
        internal static DataSet DocumentLinkInput(CUtility oUtility, int[] aiDocuments, int iEnableOtp, int iExternal)
        {
            CBaton oBaton = new CBaton();
            foreach (int iDocument in aiDocuments.Distinct())
            {
                new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL
                {
                    Query = "INSERT INTO DOC_INFO (IDOC_ID, FILE_ID, DOC_TYPE) VALUES ({0}, {1}, 1) ON CONFLICT DO NOTHING",
                    Parameter = new List<string> { iDocument.ToString(), (iDocument + 100).ToString() }
                } });
            }
            DataSet oInput = null;
            Assert.Equal(ReturnCode.Success, oUtility.GetInputSchemaManageLink(Link.Operations.CREATE_LINK, ref oInput));
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, (int)Objects.DOCUMENT, "2099-12-31", 1, iExternal, iEnableOtp, 0);
            DataTable oObjects = oInput.Tables["INPUT_LINK_OBJECT_ADD"];
            oObjects.Columns.Add("OBJECT_INT_REV_NO", typeof(int));
            oObjects.Columns.Add("OBJECT_VER_NO", typeof(int));
            foreach (int iDocument in aiDocuments)
            {
                oObjects.Rows.Add(1, iDocument, 0, 1);
            }
            return oInput;
        }

        private static int LinkCount()
        {
            CBaton oBaton = new CBaton();
            return new CDBManager(ref oBaton).GetRowCount("LINK_HDR", "LINK_ID");
        }

        [Fact]
        public void CreatedDocumentLinkIsReadBackWithItsFileAndInTheList()
        {
            CUtility oUtility = SignedIn(9240, out CBaton oBaton);
            DataSet oInput = DocumentLinkInput(oUtility, new[] { 924001 }, 0, 1);
            ReturnCode eCreated = oUtility.ManageLink(Link.Operations.CREATE_LINK, ref oInput);
            Assert.True(eCreated == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            int iLinkId = (int)oInput.Tables["INPUT_MAIN"].Rows[0]["LINK_ID"];

            DataSet oDetails = null;
            ReturnCode eRead = oUtility.GetLinkDetails(iLinkId, ref oDetails);
            Assert.True(eRead == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            DataRow oHeader = oDetails.Tables["LINK_DETAILS"].Rows.Cast<DataRow>().Single();
            Assert.Equal((int)Objects.DOCUMENT, System.Convert.ToInt32(oHeader["OBJECT_TYPE"]));
            Assert.Equal("ADMIN", oHeader["CREATED_BY"]);
            Assert.Equal(new System.DateTime(2099, 12, 31, 23, 59, 59), oHeader["EXPIRY_DATE"]);
            DataRow oObject = oDetails.Tables["LINK_OBJECTS"].Rows.Cast<DataRow>().Single();
            Assert.Equal(924001, System.Convert.ToInt32(oObject["OBJECT_ID"]));
            Assert.Equal(924101, System.Convert.ToInt32(oObject["ATTACHMENT_OBJECT_ID"]));
            Assert.Equal((int)CEnumerator.Document.AssociationType.UNKNOWN, System.Convert.ToInt32(oDetails.Tables["LINK_DIST_OPTIONS"].Rows.Cast<DataRow>().Single()["DIST_OPTION"]));

            DataSet oFilter = new DataSet();
            DataTable oMain = oFilter.Tables.Add("INPUT_MAIN");
            oMain.Columns.Add("CONDITION");
            oMain.Columns.Add("VALUE");
            oMain.Rows.Add(((int)CEnumerator.F_LINK.CONDITION_LINK_ID).ToString(), iLinkId.ToString());
            DataSet oList = null;
            Assert.Equal(ReturnCode.Success, oUtility.GetLinkList(null, oFilter, false, ref oList));
            Assert.Equal(iLinkId, System.Convert.ToInt32(oList.Tables[0].Rows.Cast<DataRow>().Single()["LINK_ID"]));
        }

        [Fact]
        public void LinkWithOneTimePasswordButNoExternalAccessOrTwiceTheSameDocumentIsRefused()
        {
            CUtility oUtility = SignedIn(9241, out CBaton oBaton);
            int iBefore = LinkCount();

            DataSet oOtpWithoutExternal = DocumentLinkInput(oUtility, new[] { 924002 }, 1, 0);
            Assert.Equal(ReturnCode.Failure, oUtility.ManageLink(Link.Operations.CREATE_LINK, ref oOtpWithoutExternal));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("external access"));

            DataSet oTwice = DocumentLinkInput(oUtility, new[] { 924003, 924003 }, 0, 1);
            Assert.Equal(ReturnCode.Failure, oUtility.ManageLink(Link.Operations.CREATE_LINK, ref oTwice));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("more than once"));

            Assert.Equal(iBefore, LinkCount());
        }
    }
}
