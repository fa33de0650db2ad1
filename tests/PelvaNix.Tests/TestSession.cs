using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

// The tests share one database, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PelvaNix.Tests
{
    /// <summary>
    /// Opens a session of the administrator as Login does once a licence seat is allotted (no licence ships): the
    /// LOGIN_DETAILS row and the token of GenerateToken. Each test class takes its own login ids. It also holds the small
    /// helpers the job tests share.
    /// </summary>
    public static class TestSession
    {
        /// <summary>
        /// Under Mono, System.Web's HttpUtility (GenerateWebLink) first reads its encoder from the web configuration, which
        /// puts that configuration in place of this host's (connection string, settings); the host sets the plain encoder.
        /// </summary>
        static TestSession()
        {
            System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
        }

        public static string Open(int iLoginId)
        {
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL
            {
                Query = "INSERT INTO LOGIN_DETAILS (LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, WORKSTATION_NAME, SERVER_ID) VALUES ({0}, {1}, {2}, {3}, {4})",
                Parameter = new List<string> { iLoginId.ToString(), "ADMIN", "127.0.0.1", "tests", "1" }
            } });
            return new CAccessControl(ref oBaton).GenerateToken("1", iLoginId.ToString(), "ADMIN", "127.0.0.1", "");
        }

        #region Helpers shared by the job tests

        public static string Unique(string sPrefix)
        {
            return sPrefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        public static DataRequest Request(string sToken, params (string, object)[] aoProperties)
        {
            return new DataRequest { Token = sToken, objectProperties = aoProperties.Select(p => new ObjectProperty { PROPERTY = p.Item1, PROPERTY_VALUE = p.Item2 }).ToList() };
        }

        public static void AssertSucceeded(ProcessResponse oResponse)
        {
            Assert.True(oResponse.ProcessDetails[0].ProcessStatus == (int)ReturnCode.Success, string.Join(" | ", oResponse.ProcessDetails.SelectMany(d => d.Errors)));
        }

        public static object Field(List<BaseDataType> oRow, string sField)
        {
            return oRow.First(f => string.Equals(f.FieldName, sField, StringComparison.OrdinalIgnoreCase)).Value;
        }

        public static DataTable Query(string sQuery, params string[] asValues)
        {
            CBaton oBaton = new CBaton();
            return new CDBManager(ref oBaton).GetData(new List<SQL> { new SQL { Query = sQuery, Parameter = asValues.ToList() } }, false).Tables[0];
        }

        public static object Scalar(string sQuery, params string[] asValues)
        {
            DataTable oFound = Query(sQuery, asValues);
            return oFound.Rows.Count == 0 ? null : oFound.Rows[0][0];
        }

        /// <summary>
        /// Grants a user rights on a genealogy node through CSecurity.ManageSecurity, as the administrator of the baton does (a negative right takes it back).
        /// </summary>
        public static void GrantOnNode(CBaton oBaton, int iNode, string sUser, params int[] aiRights)
        {
            CSecurity oSecurity = new CSecurity(ref oBaton);
            DataSet oGrant = null;
            Assert.Equal(ReturnCode.Success, oSecurity.GetSchemaManageSecurity(CEnumerator.SecurityLevel.Genealogy, ref oGrant));
            oGrant.Tables["INPUT_MAIN"].Rows.Add(1, iNode, 0, 0, DBNull.Value);
            oGrant.Tables["INPUT_USERS"].Rows.Add(1, sUser);
            foreach (int iRight in aiRights)
            {
                oGrant.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(1, Math.Abs(iRight), iRight > 0 ? 1 : 0);
            }
            Assert.True(oSecurity.ManageSecurity(CEnumerator.SecurityLevel.Genealogy, ref oGrant) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
        }

        /// <summary>
        /// Grants a user rights on a master item (an object type such as PROJECT or DOCUMENT) through CSecurity.ManageSecurity.
        /// </summary>
        public static void GrantOnMasterItem(CBaton oBaton, int iItem, string sUser, params int[] aiRights)
        {
            CSecurity oSecurity = new CSecurity(ref oBaton);
            DataSet oGrant = null;
            Assert.Equal(ReturnCode.Success, oSecurity.GetSchemaManageSecurity(CEnumerator.SecurityLevel.Master, ref oGrant));
            oGrant.Tables["INPUT_MAIN"].Rows.Add("1", iItem.ToString());
            oGrant.Tables["INPUT_USERS"].Rows.Add("1", sUser);
            foreach (int iRight in aiRights)
            {
                oGrant.Tables["INPUT_SECURITY_DETAILS"].Rows.Add("1", iRight.ToString(), "1");
            }
            Assert.True(oSecurity.ManageSecurity(CEnumerator.SecurityLevel.Master, ref oGrant) == ReturnCode.Success, string.Join(" | ", oBaton.Messages));
        }

        #endregion
    }
}
