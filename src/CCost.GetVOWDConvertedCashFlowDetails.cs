/*
 * Looks up cash-flow detail rows for one cost code and order by turning a request's name/value
 * properties into parameters for one SQL query. The method scans the properties and keeps those
 * whose name and value type match. It then checks that an order, a cost code and a date were
 * supplied, builds one query tagged CASHFLOW_DETAILS and runs it through the database manager.
 * Failures add a message to the shared moBaton, set its ProcessStatus to -1 and return a null
 * response.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CCost
    {
        public DataResponse GetVOWDConvertedCashFlowDetails(DataRequest oDataRequest)
        {
            // Created before the try so that the finally block can log the method's end on every
            // exit path, including the early returns.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            List<string> lstParam = null;
            List<string> oParamaters = null;
            DataResponse oDataResponse = null;
            List<ProcessDetail> oLstProcessSummary = new List<ProcessDetail>();
            CUtility oCUtility = new CUtility(ref moBaton);
            List<SQLClass> lstSQLClass = null;
            // The -1 ids and DateTime.MinValue mark values the request never set, and the checks
            // after the loop test for these markers.
            long lCostCodeId = -1;
            long lOrderId = -1;
            DateTime lDate = DateTime.MinValue;
            // The interval defaults to 1, and week start and distribution day default to the text
            // "null". These defaults are used when the request leaves out those properties.
            long lDistributionDayInterval = 1;
            string sWeekStart = "null";
            string sDistDay = "null";
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                oCDBManager = new CDBManager(ref moBaton);
                lstSQLClass = new List<SQLClass>();
                // A missing or empty property list fails at once with the same conversion error
                // used for every other bad input.
                if (oDataRequest.objectProperties == null || oDataRequest.objectProperties.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CASH_FLOW_EDIT, (int)CEnumerator.CashFlowEditCodes.FlowGraphConversionError));
                    this.moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }
                // Every property is visited, so if a name appears twice, the last matching value
                // wins.
                for (int iCtr = 0; iCtr < oDataRequest.objectProperties.Count; iCtr++)
                {
                    // A null or non-string name fails this type test, and that property is
                    // skipped.
                    if (oDataRequest.objectProperties[iCtr].PROPERTY is string)
                    {
                        // Names are upper-cased before comparing, so "cost_code_id" also matches.
                        if (oDataRequest.objectProperties[iCtr].PROPERTY.ToUpper().ToString().Equals("COST_CODE_ID"))
                        {
                            // The value must be a boxed long. A boxed int 5 fails this test and is
                            // silently ignored, which leaves lCostCodeId at -1 and makes the call
                            // fail later.
                            if (oDataRequest.objectProperties[iCtr].PROPERTY_VALUE is long)
                            {
                                lCostCodeId = Convert.ToInt64(oDataRequest.objectProperties[iCtr].PROPERTY_VALUE);
                            }
                        }
                        if (oDataRequest.objectProperties[iCtr].PROPERTY.ToUpper().ToString().Equals("ORDER_ID"))
                        {
                            if (oDataRequest.objectProperties[iCtr].PROPERTY_VALUE is long)
                            {
                                lOrderId = Convert.ToInt64(oDataRequest.objectProperties[iCtr].PROPERTY_VALUE);
                            }
                        }
                        if (oDataRequest.objectProperties[iCtr].PROPERTY.ToUpper().ToString().Equals("DATE"))
                        {
                            if (oDataRequest.objectProperties[iCtr].PROPERTY_VALUE is DateTime)
                            {
                                lDate = Convert.ToDateTime(oDataRequest.objectProperties[iCtr].PROPERTY_VALUE);
                            }
                        }
                        if (oDataRequest.objectProperties[iCtr].PROPERTY.ToUpper().ToString().Equals("DISTRIBUTION_INTERVAL"))
                        {
                            if (oDataRequest.objectProperties[iCtr].PROPERTY_VALUE is long)
                            {
                                lDistributionDayInterval = Convert.ToInt64(oDataRequest.objectProperties[iCtr].PROPERTY_VALUE);
                            }
                        }
                        if (oDataRequest.objectProperties[iCtr].PROPERTY.ToUpper().ToString().Equals("WEEK_START"))
                        {
                            if (oDataRequest.objectProperties[iCtr].PROPERTY_VALUE is long)
                            {
                                sWeekStart = Convert.ToString(oDataRequest.objectProperties[iCtr].PROPERTY_VALUE);
                                // Only long values reach this point, and their text is never
                                // empty. The "null" fallback therefore only guards the Length
                                // check.
                                sWeekStart = sWeekStart.Length > 0 ? sWeekStart : "null";
                            }
                        }
                        if (oDataRequest.objectProperties[iCtr].PROPERTY.ToUpper().ToString().Equals("DISTRIBUTION_DAY"))
                        {
                            if (oDataRequest.objectProperties[iCtr].PROPERTY_VALUE is long)
                            {
                                sDistDay = Convert.ToString(oDataRequest.objectProperties[iCtr].PROPERTY_VALUE);
                                sDistDay = sDistDay.Length > 0 ? sDistDay : "null";
                            }
                        }
                    }
                }
                // The order is checked first, then the cost code, then the date. Any one missing
                // stops the call, and all three give the same error message.
                if (lOrderId < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CASH_FLOW_EDIT, (int)CEnumerator.CashFlowEditCodes.FlowGraphConversionError));
                    this.moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }
                if (lCostCodeId < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CASH_FLOW_EDIT, (int)CEnumerator.CashFlowEditCodes.FlowGraphConversionError));
                    this.moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }
                if (lDate == DateTime.MinValue)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CASH_FLOW_EDIT, (int)CEnumerator.CashFlowEditCodes.FlowGraphConversionError));
                    this.moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }
                oParamaters = new List<string>();
                // The six values are added in a fixed order: cost code, order, date, interval,
                // week start, distribution day.
                oParamaters.Add(Convert.ToString(lCostCodeId));
                oParamaters.Add(Convert.ToString(lOrderId));
                // Invariant culture keeps the slash separators whatever the server's locale. For
                // example, 5 March 2024 becomes "2024/03/05".
                oParamaters.Add(lDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                oParamaters.Add(Convert.ToString(lDistributionDayInterval));
                oParamaters.Add(sWeekStart);
                oParamaters.Add(sDistDay);
                // The SQL text comes from the CASH_FLOW_EDIT module's GetVOWDFlowGraphData entry,
                // built with the six parameters.
                lstSQLClass.Add(new SQLClass { Query = CSQLManager.GetSQL(CEnumerator.Modules.CASH_FLOW_EDIT, (int)CEnumerator.CashFlowEditSQL.GetVOWDFlowGraphData, oParamaters), TableName = "CASHFLOW_DETAILS" });
                if (lstSQLClass.Count > 0)
                {
                    // The response is whatever GetData returns for the single query.
                    oDataResponse = oCDBManager.GetData(lstSQLClass);
                }
            }
            catch (Exception exc)
            {
                // On an exception the message is logged and ProcessStatus set to -1, and the
                // response stays null unless GetData had already returned.
                lstParam = new List<string>();
                lstParam.Add(exc.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CASH_FLOW_EDIT, (int)CEnumerator.CashFlowEditCodes.Exception, lstParam));
                this.moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                // This runs after the early returns too, so every call logs a method end.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oCDiagnostics = null;
                oCDBManager = null;
                lstParam = null;
                oParamaters = null;
                lstSQLClass = null;
            }
            // The result is GetData's response, or null when validation failed or an exception was
            // caught first.
            return oDataResponse;
        }
    }
}
