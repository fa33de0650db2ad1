/*
 * Reads a budget cash-flow request for one cost code and order, checks that an order ID, cost code
 * ID and date were supplied, and fetches matching rows as a table named CASHFLOW_BUDGET through
 * the database manager. Input arrives as a list of name/value properties that is scanned once into
 * local variables with defaults. Validation failures and exceptions return null and record an
 * error message plus ProcessStatus -1 on the shared moBaton, so callers must check that status
 * rather than rely on the response alone. Diagnostic START and END calls bracket every run,
 * including early returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelvaNix
{
    public partial class CCost
    {
        #region "Method(s)"
        /// <summary>
        /// Get Budget Cashflow Details
        /// </summary>
        /// <param name="oDataRequest"></param>
        /// <returns></returns>
        public Wrench_DataContract.Utilities.DataResponse GetBudgetCashFlowDetails(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            // Created before the try so that the finally block can always log the END trigger
            // paired with the START logged inside.
            Wrench_Utilities.CDiagnostics oDiagnostic = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            List<string> parameters = null;
            List<string> queryParamList = null;
            Wrench_DataContract.Utilities.DataResponse oResponse = null;
            CUtility oUtility = new CUtility(ref moBaton);
            List<Wrench_DataContract.Utilities.SQLClass> oSQLClassList = null;
            // -1 and MinValue act as "not supplied" markers; the checks after the property loop
            // reject any ID below 1 and an unset date.
            long lCostCodeID = -1L;
            long lOrderID = -1L;
            DateTime dtDate = DateTime.MinValue;
            // Interval stays 1 when DISTRIBUTION_INTERVAL is absent or its value is not a long.
            long lDistInt = 1;
            // Week start and distribution day default to the text "null", which goes into the
            // query parameter list unchanged when the caller omits them.
            string sWeekStart = "null";
            string sDistDay = "null";
            try
            {
                // Diagnosis step : 1 - Start
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.START);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oSQLClassList = new List<Wrench_DataContract.Utilities.SQLClass>();
                // A null or empty property list fails with the same data-insufficient message used
                // for missing IDs or date, returning a null response.
                if (oDataRequest.objectProperties == null || oDataRequest.objectProperties.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CASH_FLOW_BUDGET,2,null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null,
                        Wrench_Shared.CEnumerator.ReturnCode.DataInsufficient);
                    moBaton.Messages.ProcessStatus = -1;

                    return oResponse;
                }

                // Each property is tested against every known name; if a name appears twice, the
                // later entry overwrites the earlier one.
                for (int k = 0; k < oDataRequest.objectProperties.Count; k++)
                {
                    // Entries whose name is not a string are skipped entirely.
                    if (oDataRequest.objectProperties[k].PROPERTY is string)
                    {
                        // Names are compared after ToUpper, so "cost_code_id" also matches; a
                        // value of the wrong type, such as an int instead of a long, is ignored
                        // and the default stays.
                        if ((oDataRequest.objectProperties[k].PROPERTY.ToString().ToUpper()).Equals("COST_CODE_ID") && (oDataRequest.objectProperties[k].PROPERTY_VALUE is long))
                        {
                            lCostCodeID = oDataRequest.objectProperties[k].PROPERTY_VALUE;

                        }

                        if ((oDataRequest.objectProperties[k].PROPERTY.ToString().ToUpper()).Equals("ORDER_ID") && (oDataRequest.objectProperties[k].PROPERTY_VALUE is long))
                        {
                            lOrderID = oDataRequest.objectProperties[k].PROPERTY_VALUE;

                        }
                        if ((oDataRequest.objectProperties[k].PROPERTY.ToString().ToUpper()).Equals("DATE") && (oDataRequest.objectProperties[k].PROPERTY_VALUE is DateTime))
                        {
                            dtDate = oDataRequest.objectProperties[k].PROPERTY_VALUE;

                        }
                        if ((oDataRequest.objectProperties[k].PROPERTY.ToString().ToUpper()).Equals("DISTRIBUTION_INTERVAL") && (oDataRequest.objectProperties[k].PROPERTY_VALUE is long))
                        {
                            lDistInt = oDataRequest.objectProperties[k].PROPERTY_VALUE;

                        }
                        // Here the name is matched first and the type tested inside, so a non-long
                        // value leaves the default or previously set text in place.
                        if ((oDataRequest.objectProperties[k].PROPERTY.ToString().ToUpper()).Equals("WEEK_START"))
                        {
                            if ((oDataRequest.objectProperties[k].PROPERTY_VALUE is long))
                            {
                                sWeekStart = (Convert.ToString(oDataRequest.objectProperties[k].PROPERTY_VALUE));

                            }
                            if (sWeekStart.Length < 1)
                                sWeekStart = "null";

                        }
                        if ((oDataRequest.objectProperties[k].PROPERTY.ToString().ToUpper()).Equals("DISTRIBUTION_DAY"))
                        {
                            if ((oDataRequest.objectProperties[k].PROPERTY_VALUE is long))
                            {
                                sDistDay = (Convert.ToString(oDataRequest.objectProperties[k].PROPERTY_VALUE));

                            }
                            if (sDistDay.Length < 1)
                                sDistDay = "null";

                        }
                    }
                }



                // Checked in the order order ID, cost code ID, date; the first missing one ends
                // the call, so only one error message is added per request.
                if (lOrderID < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CASH_FLOW_BUDGET, 2, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null,
                       Wrench_Shared.CEnumerator.ReturnCode.DataInsufficient);
                    moBaton.Messages.ProcessStatus = -1;

                    return oResponse;
                }
                if (lCostCodeID < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CASH_FLOW_BUDGET, 2, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null,
                       Wrench_Shared.CEnumerator.ReturnCode.DataInsufficient);
                    moBaton.Messages.ProcessStatus = -1;

                    return oResponse;
                }
                if (dtDate == DateTime.MinValue)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CASH_FLOW_BUDGET, 2, null), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null,
                        Wrench_Shared.CEnumerator.ReturnCode.DataInsufficient);
                    moBaton.Messages.ProcessStatus = -1;

                    return oResponse;
                }


                // The six values are added in a fixed sequence and passed as the parameter list
                // for SQL template 40 of the cash-flow budget module; reordering these lines
                // changes which value goes where.
                queryParamList = new List<string>();
                queryParamList.Add(lCostCodeID.ToString());
                queryParamList.Add(lOrderID.ToString());
                // Invariant culture keeps the slash separators and four-digit year fixed whatever
                // the server's regional settings.
                queryParamList.Add((dtDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture)));
                queryParamList.Add(lDistInt.ToString());
                queryParamList.Add(sWeekStart.ToString());
                queryParamList.Add(sDistDay.ToString());




                oSQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass
                {
                    Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CASH_FLOW_BUDGET,40,queryParamList),
                    TableName = "CASHFLOW_BUDGET"
                });

                if (oSQLClassList.Count > 0)
                {
                    // The result of GetData is what the method returns on success.
                    oResponse = oDBManager.GetData(oSQLClassList);
                }

            }
            catch (Exception ex)
            {
                // The exception message becomes the single parameter of message 1 for the module,
                // recorded with an Exception return code; oResponse stays null because nothing
                // assigns it after GetData.
                parameters = new List<string>();
                parameters.Add(ex.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CASH_FLOW_BUDGET, 1, parameters), "", -1, -1, "", 1, null,
                    Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Exception);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                // Diagnosis step : 1 - Trigger
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END);
                // Clearing these references runs on every exit path, including the early
                // validation returns.
                oDiagnostic = null;
                oDBManager = null;
                parameters = null;
                queryParamList = null;
                oSQLClassList = null;
            }
            // Null unless GetData was reached and returned a response.
            return oResponse;



        }
        #endregion
    }
}
