/*
 * Lists the prequalification rows for one order with a single query. The order id is read from the
 * request's object properties. Any filter criteria become an extra AND clause through CUtility.
 * The id and the clause are the two tokens of a stored SQL template from CSQLManager, and
 * CDBManager runs that SQL under the key PREQUALIFICATION_LIST. The result is reported on the
 * shared moBaton: ProcessStatus 1 on success, or -1 plus a message when the request is missing,
 * the order id is invalid or an exception is thrown.
 */
using Wrench_DataContract.Utilities;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using System.Data;
using System.Collections.Generic;
using System;

namespace PelvaNix
{
    public partial class CVendorManagement
    {

        #region GetPrequalificationList

        public DataResponse GetPrequalificationList(DataRequest getPrequalificationListRequest)
        {
            // The Start diagnosis here pairs with the Finish call in the finally block, which runs
            // on every exit, including the early returns inside the try.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oUtility = null;
            List<string> oErrors = null;
            List<string> oValues = null;
            Dictionary<string, string> oParameters = null;
            DataResponse oDataResponse = null;
            string lsFilterCondition = string.Empty;
            // -1 marks "not supplied". Any value below 1 is rejected at the range check below, so
            // a missing ORDER_ID and an explicit 0 both fail the same way.
            long lnOrderID = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (getPrequalificationListRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Info);
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                // Every property is scanned, so if ORDER_ID appears more than once, the last entry
                // with a long value wins.
                for (int lnProperty = 0; lnProperty < getPrequalificationListRequest.objectProperties.Count; lnProperty++)
                {
                    // The value must be boxed as a long. A value of 5 boxed as an int fails the
                    // type test, which leaves lnOrderID at -1 and ends in the invalid-request
                    // message.
                    if ((getPrequalificationListRequest.objectProperties[lnProperty].PROPERTY is string && (getPrequalificationListRequest.objectProperties[lnProperty].PROPERTY).ToUpper() == "ORDER_ID") && (getPrequalificationListRequest.objectProperties[lnProperty].PROPERTY_VALUE is long))
                        lnOrderID = getPrequalificationListRequest.objectProperties[lnProperty].PROPERTY_VALUE;
                }

                // This returns the same message as a null request, with status -1 and a null
                // response.
                if (lnOrderID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Info);
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                oUtility = new CUtility(ref moBaton);

                if (getPrequalificationListRequest.filterCriteria != null && getPrequalificationListRequest.filterCriteria.Count > 0)
                {
                    // The clause is wrapped only when MakeFilterCondition returns text. For
                    // example, a condition "A = 1" becomes " AND ( A = 1 )", ready to be appended
                    // after the template's own WHERE conditions.
                    lsFilterCondition = oUtility.MakeFilterCondition(getPrequalificationListRequest.filterCriteria);
                    if (lsFilterCondition.Length > 0)
                        lsFilterCondition = " AND " + "( " + lsFilterCondition + " )";
                }

                oParameters = new Dictionary<string, string>();

                // Token order is positional: index 0 is the order id and index 1 is the filter
                // clause. An empty string keeps index 1 present when there is no filter.
                oValues = new List<string>();
                oValues.Add(lnOrderID.ToString());

                if (lsFilterCondition.Length > 0)
                    oValues.Add(lsFilterCondition);
                else
                    oValues.Add(string.Empty);


                oParameters.Add("PREQUALIFICATION_LIST", CSQLManager.GetSQL(CEnumerator.Modules.VENDOR_MANAGEMENT, 25, oValues));

                // This instance is replaced straight away by the object that GetData returns on
                // the next line.
                oDataResponse = new DataResponse();
                oDataResponse = new CDBManager(ref moBaton).GetData(oParameters, false);

                // Success is set only after GetData returns without throwing.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception Ex)
            {
                // The exception text is the replacement token for message 1, so the stored message
                // can include the failure detail.
                oErrors = new List<string>();
                oErrors.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDOR_MANAGEMENT, 1, oErrors, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Info);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oErrors = null;
                oValues = null;
                oParameters = null;
                oUtility = null;
            }
            return oDataResponse;
        }



        #endregion
    }
}
