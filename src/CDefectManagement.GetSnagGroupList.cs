/*
 * Returns the snag group header rows of one order, optionally narrowed by the request's filter
 * criteria. The method reads the order id from the request properties and turns the filter
 * criteria into an extra condition. It fills the GET_GENERAL_CLAIMS SQL template with those two
 * values, in that order, and runs it through CDBManager. Results and failures are reported through
 * moBaton.Messages and ProcessStatus.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        /// <summary>
        /// This function retrieves the snag group header records of an order, narrowed by the optional filter criteria.
        /// </summary>
        /// <param name="getSnagGroupListRequest">Request holding the order id and the filter criteria.</param>
        /// <returns>The snag group header data, or null when the request is missing or an error occurs.</returns>
        public DataResponse GetSnagGroupList(DataRequest getSnagGroupListRequest)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CUtility loUtility = null;
            List<string> loContent = null;
            List<string> loDataContent = null;
            Dictionary<string, string> loRequest = null;
            DataResponse loDataResponse = null;
            string lsFilter = string.Empty;
            // Stays -1 when no ORDER_ID property carries a long value, and that -1 is then passed
            // into the query unchanged. If ORDER_ID appears more than once, the last long value
            // wins.
            long lnEntity = -1;
            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // A null request records a PARAM_IS_NULL error, sets status -1 and returns null
                // without touching the database; the finally block still logs END.
                if (getSnagGroupListRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT, (int)CEnumerator.BusinessRules.WMPT_MSG_PARAM, null, 1),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.PARAM_IS_NULL);
                    moBaton.Messages.ProcessStatus = -1;
                    return loDataResponse;
                }
                //Filter object properties
                for (int lnCtr = 0; lnCtr < getSnagGroupListRequest.objectProperties.Count; lnCtr++)
                    if (getSnagGroupListRequest.objectProperties[lnCtr].PROPERTY is string && getSnagGroupListRequest.objectProperties[lnCtr].PROPERTY.ToUpper() == "ORDER_ID" && getSnagGroupListRequest.objectProperties[lnCtr].PROPERTY_VALUE is long)
                        lnEntity = getSnagGroupListRequest.objectProperties[lnCtr].PROPERTY_VALUE;

                loUtility = new CUtility(ref moBaton);
                // filter criteria validation
                if (getSnagGroupListRequest.filterCriteria != null && getSnagGroupListRequest.filterCriteria.Count > 0)
                {
                    // The built condition is wrapped so it can be appended to the query. For
                    // example, "A = 1" becomes " AND ( A = 1 )". An empty result leaves lsFilter
                    // empty.
                    lsFilter = loUtility.MakeFilterCondition(getSnagGroupListRequest.filterCriteria);
                    if (lsFilter.Length > 0)
                        lsFilter = " AND " + "( " + lsFilter + " )";
                }
                loRequest = new Dictionary<string, string>();
                loDataContent = new List<string>();
                // The template fills its parameters by position: first the order id, then the
                // filter clause or an empty string. Both entries are always added, so the count
                // stays fixed.
                loDataContent.Add(lnEntity.ToString());
                if (lsFilter.Length > 0)
                    loDataContent.Add(lsFilter);
                else
                    loDataContent.Add(string.Empty);

                loRequest.Add("GROUP_HEADER", CSQLManager.GetSQL(CEnumerator.Modules.DEFECT, (int)CDefectSQLSet.GET_GENERAL_CLAIMS, loDataContent));
                loDataResponse = new DataResponse();
                // This replaces the empty response created just above. Status 1 is set only when
                // GetData returns without throwing.
                loDataResponse = new CDBManager(ref moBaton).GetData(loRequest, false, null);
                moBaton.Messages.ProcessStatus = 1;


            }
            catch (Exception ex)
            {
                // The exception text goes into the message and status becomes -1. The returned
                // response is null if the throw came before the query result was assigned.
                loContent = new List<string>();
                loContent.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT, (int)CEnumerator.BusinessRules.WMPT_MSG_EXCEPTION, loContent, 1),
                     "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.BASELINE_EXCEPTION);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                // END is logged on every path, including the early return for a null request.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                loDiagnostics = null;
                loContent = null;
                loDataContent = null;
                loRequest = null;
                loUtility = null;
            }
            return loDataResponse;
        }
    }
}
