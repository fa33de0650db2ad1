/*
 * Sets a package header to CLOSED and marks the responding user's row once a completion count
 * reaches zero. A count query runs first with the package ID, version number and the COMPLETE
 * response code. Unless it returns a CNT of zero, the method returns SUCCESS and writes nothing.
 * Otherwise it builds two UPDATE statements that share one timestamp, the header's from SQL 1002
 * and the user row's from SQL 1016, and passes both to a single ExecuteSQL call whose code it
 * returns.
 */
using System.Data;
using System.Collections.Generic;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CPackage
    {
        #region ClosePackage

        /// <summary>
        /// Closes a live package once every document of its version has the complete response (ManagePackageDocsResponse):
        /// the header takes Package.Status.CLOSED, the state CompletePackage checks, and the responding user's row becomes
        /// its "Closed By" row (UserStatusHistory.RESPONDED, ResponseType.COMPLETE, COMPLETED_ON), the row whose date
        /// CompletePackage reads. While a document still waits for its response the package stays as it is.
        /// </summary>
        private CEnumerator.ReturnCode ClosePackage(CDBManager oCDBManager, int iPackageId, int iVersionNo, string sPackageSubId)
        {
            List<string> sSqlValues = new List<string> { iPackageId.ToString(), iVersionNo.ToString(), ((int)CEnumerator.Package.DocResponse.COMPLETE).ToString() };
            DataSet oRs = oCDBManager.GetData(new List<string> { CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package,
                    CEnumerator.Package.SQL.GET_LOGIN_RESPONSE_COUNT, sSqlValues), "CNT") });
            // A missing table, an empty result or any CNT other than the text "0" all return
            // SUCCESS unchanged, so the caller gets the same code whether or not anything was
            // closed.
            if (oRs == null || oRs.Tables.Count < 1 || oRs.Tables[0].Rows.Count < 1 || oRs.Tables[0].Rows[0]["CNT"].ToString() != "0")
            {
                return CEnumerator.ReturnCode.SUCCESS;
            }

            // Read once so the header's LAST_EDITED_ON and the user row's COMPLETED_ON get the
            // identical value.
            string sNow = new CTools(ref moBaton).GetDate(CEnumerator.TimeAccuracy.DateTime, true);
            List<string> sSQLList = new List<string>();
            DataSet oDsFieldInfo = new DataSet();
            CSQLManager.MakeParm(ref oDsFieldInfo, "STATUS", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Package.Status.CLOSED).ToString());
            CSQLManager.MakeParm(ref oDsFieldInfo, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.TEXT, moBaton.msLoginName);
            CSQLManager.MakeParm(ref oDsFieldInfo, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE_TIME,
                    sNow, CEnumerator.DBManager.DBOperators.Equals);
            // The argument order is the SET clause, then the package ID.
            sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 1002,
                    new List<string> { CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsFieldInfo), iPackageId.ToString() }));

            // A fresh DataSet keeps the header's three parameters out of the user row's SET
            // clause.
            oDsFieldInfo = new DataSet();
            CSQLManager.MakeParm(ref oDsFieldInfo, "STATUS", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Package.UserStatusHistory.RESPONDED).ToString());
            CSQLManager.MakeParm(ref oDsFieldInfo, "RESPONSE_TYPE", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Package.ResponseType.COMPLETE).ToString());
            CSQLManager.MakeParm(ref oDsFieldInfo, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.DATE_TIME,
                    sNow, CEnumerator.DBManager.DBOperators.Equals);
            // Here the SET clause is followed by the package ID, the version number and the sub
            // ID.
            sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_COMMON__Package, 1016,
                    new List<string> { CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsFieldInfo), iPackageId.ToString(), iVersionNo.ToString(), sPackageSubId }));

            return oCDBManager.ExecuteSQL(sSQLList);
        }

        #endregion
    }
}
