/*
 * Reads a cost code id, an order id, a date and optional distribution settings from a request's
 * property list, checks the three required values, and runs one cash-flow detail query through the
 * database manager, returning its response. Properties are matched by upper-cased name, and a
 * value is taken only when it has the expected runtime type. Rejections and exceptions are
 * recorded on the shared moBaton message collection, and the caller then receives null.
 * Diagnostics are opened at the start and closed in the finally block on every path.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
	public partial class CCost
	{
        /// <summary>
        /// Returns null after any rejection or exception. Validation failures set ProcessStatus to
        /// REJECT, while the catch block only adds a message and leaves ProcessStatus unchanged.
        /// </summary>
        public DataResponse GetVOWDReceivableCashFlowDetails(DataRequest oDataRequest)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> asVariables = null;
            List<string> asVariables1 = null;
            DataResponse oResponse = null;
            CUtility oUtility = new CUtility(ref moBaton);
            List<SQLClass> oSQLList = null;

            // The -1 and MinValue starting values mark inputs as not supplied, so the later checks
            // reject a request that omits them or sends them with the wrong type.
            long lCostCodeId = -1, lOrderId = -1;
            DateTime dDate = DateTime.MinValue;
            // The distribution interval defaults to 1 when the request does not supply it.
            long lDistributionInterval = 1;
            // Optional settings are kept as text, and the text "null" is what reaches the query
            // variables when no value is given.
            string sWeekStart = "null";
            string sDistributionDay = "null";

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                oDBManager = new CDBManager(ref moBaton);
                
                oSQLList = new List<SQLClass>();
                // A null or empty property list is rejected before any parsing, returning null
                // with REJECT status.
                if (oDataRequest.objectProperties == null || oDataRequest.objectProperties.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, CEnumerator.Messages.INVALID_PARAMETERS, null, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.ERROR, default, CEnumerator.ReturnCode.REJECT, default);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.REJECT;
                    return oResponse;
                }
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    // Entries whose name is not a string are skipped. When a name appears more
                    // than once, the last valid entry wins, because each match overwrites the
                    // earlier value.
                    if (oDataRequest.objectProperties[i].PROPERTY is string)
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper() == "COST_CODE_ID")
                        {
                            // The `is long` test means only a boxed long is accepted. For example,
                            // an order id sent as a boxed int 5 fails this test and is ignored, so
                            // lOrderId stays -1 and the request is rejected below.
                            if (oDataRequest.objectProperties[i].PROPERTY_VALUE != null && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                            {
                                lCostCodeId = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                            }
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper() == "ORDER_ID")
                        {
                            if (oDataRequest.objectProperties[i].PROPERTY_VALUE != null && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                            {
                                lOrderId = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                            }
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper() == "DATE")
                        {
                            if (oDataRequest.objectProperties[i].PROPERTY_VALUE != null && oDataRequest.objectProperties[i].PROPERTY_VALUE is DateTime)
                            {
                                dDate = (DateTime)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                            }
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper() == "DISTRIBUTION_INTERVAL")
                        {
                            if (oDataRequest.objectProperties[i].PROPERTY_VALUE != null && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                            {
                                lDistributionInterval = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                            }
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper() == "WEEK_START")
                        {
                            if (oDataRequest.objectProperties[i].PROPERTY_VALUE != null && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                            {
                                // A long is written as its decimal text, so a week start of 2
                                // becomes "2" and replaces "null".
                                sWeekStart = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE) != "" ? Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE) : "null";
                            }
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper() == "DISTRIBUTION_DAY")
                        {
                            if (oDataRequest.objectProperties[i].PROPERTY_VALUE != null && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                            {
                                sDistributionDay = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE) != "" ? Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE) : "null";
                            }
                        }
                    }
                }

                // Order is checked first, then cost code, then date. All three failures produce
                // the same INVALID_PARAMETERS message, so the message does not say which input was
                // bad.
                if (lOrderId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, CEnumerator.Messages.INVALID_PARAMETERS, null, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.ERROR, default, CEnumerator.ReturnCode.REJECT, default);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.REJECT;
                    return oResponse;
                }
                if (lCostCodeId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, CEnumerator.Messages.INVALID_PARAMETERS, null, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.ERROR, default, CEnumerator.ReturnCode.REJECT, default);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.REJECT;
                    return oResponse;
                }
                // A date left at MinValue means none was supplied as a DateTime.
                if (dDate == DateTime.MinValue)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, CEnumerator.Messages.INVALID_PARAMETERS, null, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.ERROR, default, CEnumerator.ReturnCode.REJECT, default);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.REJECT;
                    return oResponse;
                }

                // The values are passed to GetSQL by position: cost code, order, date, interval,
                // week start, distribution day. Changing the order changes which value each slot
                // of the query receives.
                asVariables1 = new List<string>();
                asVariables1.Add(lCostCodeId.ToString());
                asVariables1.Add(lOrderId.ToString());
                // The date is formatted without a time part, in the invariant culture so that the
                // "/" stays under any thread culture.
                asVariables1.Add(dDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                asVariables1.Add(lDistributionInterval.ToString());
                asVariables1.Add(sWeekStart.ToString());
                asVariables1.Add(sDistributionDay.ToString());
                // Only one query is built, and its TableName travels with it to GetData.
                oSQLList.Add(new SQLClass()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.COST, CEnumerator.SQL.GET_VOWD_RECEIVABLE_CASH_FLOW_DETAILS, asVariables1),
                    TableName = "VOWD_CASHFLOW_DETAILS"
                });

                if (oSQLList.Count > 0)
                {
                    oResponse = oDBManager.GetData(oSQLList, false);
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed as the variable of the COST_EXCEPTION message, and
                // oResponse keeps whatever value it had, which is null if GetData itself threw.
                asVariables = new List<string>();
                asVariables.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, CEnumerator.Messages.COST_EXCEPTION, asVariables, 1), "", -1, -1, "", 1, default, CEnumerator.MessageType.ERROR, default, CEnumerator.ReturnCode.REJECT, default);
            }
            finally
            {
                // The finally block runs even after the early returns inside try, so every Begin
                // diagnosis is matched by an End.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;

                oDBManager = null;
                asVariables = null;
                asVariables1 = null;
               
                oSQLList = null;
            }
            return oResponse;
        }
    }
}
