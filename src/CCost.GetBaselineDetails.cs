/*
 * Two request handlers on CCost each read one numeric id from a request's property list, build a
 * single named SQL query from the Cost SQL bank with that id as its only parameter, and run it
 * through the database manager. Both share moBaton: diagnostics wrap each call with Begin and End,
 * errors go into its message list, and ProcessStatus is set to 1 on success or -1 on a bad request
 * or an exception. Callers should check ProcessStatus, since the returned response may be null or
 * empty on failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using dc = Wrench_DataContract.Utilities;
using db = Wrench_Utilities.CDBManager;
using diag = Wrench_Utilities.CDiagnostics;
using enums = Wrench_Shared.CEnumerator;
using msg = Wrench_MessageBank.CMsgManager;
using sql = Wrench_SQLBank.CSQLManager;

namespace PelvaNix
{
    public partial class CCost
    {



        #region Public Methods

        /// <summary>
        /// Looks up baseline details for the BASELINE_ID property. Returns null when the request or
        /// its property list is null; otherwise returns what GetData produced, or an empty
        /// DataResponse if GetData throws.
        /// </summary>
        public dc.DataResponse GetBaselineDetails(dc.DataRequest oCostBaselineDetailRequest)
        {
            diag oDiag = new diag(ref moBaton);
            db oDBM = null;
            List<string> oErrMessage = null;
            List<string> oParameters = null;
            Dictionary<string, string> oParameterMap = null;
            // Property names are upper-cased before comparison, so "baseline_id" also matches this
            // token.
            string loBaselineIdToken = "BASELINE_ID";
            string strErrMessage;
            long iBuddyIndex;
            List<dc.ProcessDetail> oProcessDetail = new List<dc.ProcessDetail>();
            dc.DataResponse oDataResponse;

            strErrMessage = string.Empty;
            oDataResponse = null;
            // The id stays -1 when no property matches, and is then sent to the query as the text
            // "-1".
            iBuddyIndex = -1;

            try
            {
                oDiag.WrenchDiagnosis(enums.DiagnosisTrigger.Begin);
                oDBM = new db(ref moBaton);

                #region Validte Request
                //Test all requests or at least validate object is not null
                //if properties collection is null then some of the tests will fail, same concept
                if (oCostBaselineDetailRequest == null || oCostBaselineDetailRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(msg.GetMessage(Wrench_Shared.CEnumerator.Modules.Cost, (int)Wrench_Shared.CEnumerator.MsgTypes.ParameterDoesNotExist), "", -1, -1, "", 1, null, enums.MessageType.Error);
                    moBaton.Messages.ProcessStatus = -1;
                    // The return inside try still runs the finally block, so the End diagnosis is
                    // logged before null is returned.
                    return oDataResponse;
                }
                #endregion

                #region Get Parameters

                for (int i = 0; i < oCostBaselineDetailRequest.objectProperties.Count; i++)
                {
                    // The is string test also rejects a null name before ToUpper is called. The
                    // value must be a boxed long; a boxed int or numeric text fails the test and
                    // leaves -1. There is no break, so if several properties match, the last one
                    // wins.
                    if (oCostBaselineDetailRequest.objectProperties[i].PROPERTY is string && oCostBaselineDetailRequest.objectProperties[i].PROPERTY.ToUpper() == loBaselineIdToken && oCostBaselineDetailRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        iBuddyIndex = (long)oCostBaselineDetailRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                }
                #endregion

                #region Get Data
                oParameterMap = new Dictionary<string, string>();
                // The id is formatted as plain text, for example 42 becomes "42", and GetSQL
                // substitutes it as its only parameter.
                oParameters = new List<string>(); oParameters.Add(iBuddyIndex.ToString());
                oParameterMap.Add("BASELINE_DETAILS", sql.GetSQL(Wrench_Shared.CEnumerator.Modules.Cost, (int)Wrench_Shared.CEnumerator.SQLIndex.BaselineDetails, oParameters));
                // This empty response is what the caller gets if GetData throws, because the next
                // assignment never completes.
                oDataResponse = new dc.DataResponse();
                oDataResponse = oDBM.GetData(oParameterMap);

                #endregion

                // Set only after GetData returns; on an exception the catch sets the status to -1.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                oErrMessage = new List<string>();
                oErrMessage.Add(ex.Message);
                // Only the exception message is passed into the generic error text, and the status
                // is set to -1 after the message is added.
                moBaton.Messages.Add(msg.GetMessage(Wrench_Shared.CEnumerator.Modules.Cost, (int)Wrench_Shared.CEnumerator.MsgTypes.GenericError, oErrMessage, 1), "", -1, -1, "", 1, null, enums.MessageType.Error);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                // Runs on every exit path, including the early return and the catch, so End is
                // always logged.
                oDiag.WrenchDiagnosis(enums.DiagnosisTrigger.End);

                //dispose objects
                oDiag = null;
                oDBM = null;
                oErrMessage = null;
                oParameters = null;
                oParameterMap = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Follows the same flow as GetBaselineDetails, but reads ORDER_ID and runs the
        /// BUDGET_SUMMARY query.
        /// </summary>
        public dc.DataResponse GetSummary(dc.DataRequest oBudgetSummaryRequest)
        {
            diag oDiag = new diag(ref moBaton);
            List<string> oErrMessage = null;
            List<string> oParameters = null;
            string strErrMessage = string.Empty;
            Dictionary<string, string> oParameterMap = null;
            dc.DataResponse oDataResponse = null;
            long iBuddyIndex = -1;
            List<dc.ProcessDetail> oProcessDetail = new List<dc.ProcessDetail>();
            string loOrderIdToken = "ORDER_ID";

            try
            {
                oDiag.WrenchDiagnosis(enums.DiagnosisTrigger.Begin);

                #region Validte Request
                //Test all requests or at least validate object is not null
                //if properties collection is null then some of the tests will fail, same concept
                if (oBudgetSummaryRequest == null || oBudgetSummaryRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(msg.GetMessage(Wrench_Shared.CEnumerator.Modules.Cost, (int)Wrench_Shared.CEnumerator.MsgTypes.ParameterDoesNotExist), "", -1, -1, "", 1, null, enums.MessageType.Error);
                    moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }
                #endregion

                for (int i = 0; i < oBudgetSummaryRequest.objectProperties.Count; i++)
                {
                    // Unlike GetBaselineDetails, the loop stops at the first ORDER_ID name even
                    // when its value is not a long, so a later well-typed ORDER_ID is ignored and
                    // -1 is used.
                    if (oBudgetSummaryRequest.objectProperties[i].PROPERTY is string && oBudgetSummaryRequest.objectProperties[i].PROPERTY.ToUpper() == loOrderIdToken)
                    {
                        if (oBudgetSummaryRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            iBuddyIndex = (long)oBudgetSummaryRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        break;
                    }
                }
                oParameterMap = new Dictionary<string, string>();
                // The database manager is created only after validation here, so the early return
                // never builds one.
                db oDBM = new db(ref moBaton);
                oDataResponse = new dc.DataResponse();

                oParameters = new List<string>(); oParameters.Add(iBuddyIndex.ToString());
                oParameterMap.Add("BUDGET_SUMMARY", sql.GetSQL(Wrench_Shared.CEnumerator.Modules.Cost, (int)Wrench_Shared.CEnumerator.SQLIndex.BudgetSummary, oParameters));
                oDataResponse = new dc.DataResponse();

                // If GetData throws, the empty response assigned just above is what gets returned.
                oDataResponse = oDBM.GetData(oParameterMap);

                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                //Log any system exceptions & return error condition.
                moBaton.Messages.ProcessStatus = -1;
                oErrMessage = new List<string>();
                oErrMessage.Add(ex.Message);
                moBaton.Messages.Add(msg.GetMessage(Wrench_Shared.CEnumerator.Modules.Cost, (int)Wrench_Shared.CEnumerator.MsgTypes.GenericError, oErrMessage, 1), "", -1, -1, "", 1, null, enums.MessageType.Error);
            }
            finally
            {
                // Runs on every exit path, so End is logged even after the early return or an
                // exception.
                oDiag.WrenchDiagnosis(enums.DiagnosisTrigger.End);
                //dispose objects
                oDiag = null;
                oErrMessage = null;
                oParameters = null;
            }
            return oDataResponse;
        }

        #endregion

    }
}
