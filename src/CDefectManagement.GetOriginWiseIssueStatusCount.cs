/*
 * Returns issue-status rows for one order, choosing the query by the calling user's origin code.
 * It reads an order id from the request properties, then looks up the user's ORIGIN_CODE in
 * USER_MSTR. It builds one SQL entry named ISSUE_STATUS and runs it through CDBManager. Failures
 * are reported through moBaton.Messages and ProcessStatus rather than thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        /// <summary>
        /// A null request throws NucleusException, which the catch below turns into a logged
        /// message.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetOriginWiseIssueStatusCount(Wrench_DataContract.Utilities.DataRequest oGetIssueDetails)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager cDBManager = null;
            List<string> lsArgs = null;
            List<string> lsValues = null;
            List<Wrench_DataContract.Utilities.SQLClass> oSQLData = null;
            Wrench_DataContract.Utilities.DataResponse oData = null;
            // -1 marks that no usable order id was found, so the check after the loop rejects it.
            long lIssueId = -1;
            string sIssueStatus = string.Empty;
            DataSet parameters = null;
            string sOrigin = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oData = new Wrench_DataContract.Utilities.DataResponse();
                cDBManager = new CDBManager(ref moBaton);
                if (oGetIssueDetails == null) throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLGC, 2, null));
                for (int i = 0; i < oGetIssueDetails.objectProperties.Count; i++)
                {
                    // The property name is matched case-insensitively and the value must be an
                    // Int64. If several properties match, the last one wins.
                    if (oGetIssueDetails.objectProperties[i].PROPERTY is string && oGetIssueDetails.objectProperties[i].PROPERTY.ToUpper().Equals("ORDER_ID") && oGetIssueDetails.objectProperties[i].PROPERTY_VALUE is Int64) lIssueId = oGetIssueDetails.objectProperties[i].PROPERTY_VALUE;
                }
                // This catches the missing-id sentinel as well as zero and negative ids. It
                // returns the empty response created above with ProcessStatus -1.
                if (lIssueId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLGC, 2, null));
                    moBaton.Messages.ProcessStatus = -1;
                    return oData;
                }
                parameters = new DataSet();
                CSQLManager.MakeParm(ref parameters, "USER_ID", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // The lookup is filtered by the current moBaton.iUserId. A -1 result ends the call
                // the same way as a bad id.
                if ((int)cDBManager.GetFieldValue<string>("USER_MSTR", "ORIGIN_CODE", ref sOrigin, parameters) == -1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLGC, 2, null));
                    moBaton.Messages.ProcessStatus = -1;
                    return oData;
                }
                oSQLData = new List<Wrench_DataContract.Utilities.SQLClass>();
                // Origin "I" uses query 62 with the order id and status. Any other origin uses
                // query 79, which also takes the user id.
                if (sOrigin.Equals("I"))
                {
                    lsValues = new List<string>();
                    lsValues.Add(lIssueId.ToString());
                    lsValues.Add(string.IsNullOrEmpty(sIssueStatus) ? "" : sIssueStatus);
                    oSQLData.Add(new Wrench_DataContract.Utilities.SQLClass() { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLGC, 62, lsValues), TableName = "ISSUE_STATUS" });
                }
                else if (!sOrigin.Equals("I"))
                {
                    lsValues = new List<string>();
                    lsValues.Add(lIssueId.ToString());
                    lsValues.Add(moBaton.iUserId.ToString());
                    lsValues.Add(string.IsNullOrEmpty(sIssueStatus) ? "" : sIssueStatus);
                    oSQLData.Add(new Wrench_DataContract.Utilities.SQLClass() { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLGC, 79, lsValues), TableName = "ISSUE_STATUS" });
                }
                if (oSQLData.Count > 0)
                {
                    oData = cDBManager.GetData(oSQLData, false);
                }
                // Success status is set only on this path. The catch adds a message but leaves
                // ProcessStatus as it was.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                lsArgs = new List<string>();
                lsArgs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLGC, 1, lsArgs));
            }
            finally
            {
                // This runs on the early returns too, so the Exit diagnosis pairs with Entry on
                // every path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                cDBManager = null;
                lsArgs = null;
                lsValues = null;
                oSQLData = null;
                parameters = null;
            }
            // The value is null if an exception came before the response was created. It is the
            // empty response if the exception came before GetData.
            return oData;
        }
    }
}
