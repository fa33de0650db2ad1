/*
 * Lists the NCR groups of one order by reading the order id from the request's ORDER_ID property
 * and turning any filter criteria into an extra AND clause. It runs defect-management query 42
 * under the key GROUP_HEADER, and reports the outcome through moBaton.Messages.ProcessStatus and
 * error messages rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        /// <summary>
        /// Returns the GetData result on success and null on a null request or an exception.
        /// </summary>
        public DataResponse GetNCRGroupList(DataRequest getNCRGroupListRequest)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CUtility loUtility = null;
            List<String> loMsgArgs = null;
            List<String> loSQLArgs = null;
            Dictionary<String, String> loSQLs = null;
            DataResponse loDataResponse = null;
            String lsError = String.Empty;
            String lsWhereClause = String.Empty;
            Int64 lnOrderID = -1;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
      

                // A null request adds message 2, sets ProcessStatus to Failure and returns null. A
                // null objectProperties list is not checked, so the loop's Count access would
                // throw, and the catch block would report that as message 1.
                if (getNCRGroupListRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.Failure;
                    return loDataResponse;
                }

                for (int i = 0; i < getNCRGroupListRequest.objectProperties.Count; i++)
                {
                    // Only a boxed Int64 under ORDER_ID counts; otherwise lnOrderID stays -1 and
                    // the query still runs with "-1" as its order id.
                    if (getNCRGroupListRequest.objectProperties[i].PROPERTY is String && 
                        (String)getNCRGroupListRequest.objectProperties[i].PROPERTY.ToUpper() == "ORDER_ID" && 
                        getNCRGroupListRequest.objectProperties[i].PROPERTY_VALUE is Int64)
                    {
                        lnOrderID = (Int64)getNCRGroupListRequest.objectProperties[i].PROPERTY_VALUE;

                    }

                }

                loUtility = new CUtility(ref moBaton);

                if (getNCRGroupListRequest.filterCriteria != null && getNCRGroupListRequest.filterCriteria.Count > 0)
                {
                    lsWhereClause = loUtility.MakeFilterCondition(getNCRGroupListRequest.filterCriteria);
                    if (lsWhereClause.Length > 0)
                    {
                        lsWhereClause = " AND " + "( " + lsWhereClause + " )";
                    }
                }

                loSQLs = new Dictionary<String, String>();
                loSQLArgs = new List<String>();
                // Query 42 takes the order id first, then the wrapped filter or an empty string,
                // so it always receives two parameters.
                loSQLArgs.Add(lnOrderID.ToString());

                if (lsWhereClause.Length > 0)
                {
                    loSQLArgs.Add(lsWhereClause);
                }
                else
                {
                    loSQLArgs.Add(string.Empty);
                }

                loSQLs.Add("GROUP_HEADER", CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MANAGEMENT, 42, loSQLArgs));

                loDataResponse = new DataResponse();
                // The empty DataResponse created on the line above is replaced by GetData's
                // result.
                loDataResponse = new CDBManager(ref moBaton).GetData(loSQLs);
                // Success is set only when the query ran without throwing.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.Success;


            }
            catch (Exception e)
            {
                // The exception text goes into message 1; ProcessStatus is not changed here and
                // the response returned is null.
                loMsgArgs = new List<String>();
                loMsgArgs.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, 1, loMsgArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Uses the Finish trigger, paired with the Start call at the top of the try.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                loDiagnostics = null;
                loMsgArgs = null;
                loSQLArgs = null;
                loSQLs = null;
                loUtility = null;
            }

            return loDataResponse;
        }
    }
}
