/*
 * Reads an order ID, an optional date window and distribution settings from a request's property
 * list, then fetches spent cashflow rows for that order. After checking the inputs, it turns the
 * dates into three BETWEEN clauses, one per spent date column. It passes those clauses and the
 * other values as positional parameters to a stored SQL template, runs that through the database
 * manager and returns the result. Each validation failure or exception adds an error to the shared
 * moBaton messages and sets its ProcessStatus to ValidationFailed. The entry and exit diagnostics
 * bracket every path.
 */
using System;
using System.Collections.Generic;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Gets COST SPENT CASHFLOW List where some are optional arguments
        /// </summary>
        public DataResponse GetSpentCashflow(DataRequest oDataRequest)
        {
            // Diagnostics and the database manager get moBaton by reference, so their messages and
            // state go to the same baton that this method writes errors to.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            List<string> lsMessageParameter = null;
            List<string> lsFilters = null;
            DataResponse oDataResponse = null;
            List<ProcessDetail> loResultSetData = new List<ProcessDetail>();
            CUtility oCUtility = new CUtility(ref moBaton);
            string lsSQL = string.Empty;
            List<SQLClass> laoSQLClass = null;

            // Sentinels for inputs that were not supplied: -1 for numbers and DateTime.MinValue
            // for dates. The checks below rely on these exact values.
            long lnORDER_ID = -1;
            DateTime ldFROM_DATE = DateTime.MinValue;
            DateTime ldTO_DATE = DateTime.MinValue;
            long lnDISTRIBUTION_INTERVAL = -1;
            // When not supplied, week start and distribution day go into the filter list as the
            // four-letter text "null", not as a C# null.
            string lsWEEK_START = "null";
            string lsDISTRIBUTION_DAY = "null";
            string lsSPENT_PLAN_FILTER = string.Empty;
            string lsSPENT_FORECAST_FILTER = string.Empty;
            string lsSPENT_ACTUAL_FILTER = string.Empty;


            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oCDBManager = new CDBManager(ref moBaton);
                laoSQLClass = new List<SQLClass>();

                // A null or empty property list fails at once with message 2. The response is
                // still null here, so the caller receives null.
                if (oDataRequest.objectProperties == null || oDataRequest.objectProperties.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null),
                          "", -1, -1, "", (int)CEnumerator.ExceptionType.Handled, null,
                              CEnumerator.MessageType.Error, null,
                              CEnumerator.ReturnCode.ValidationFailed, null);

                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ValidationFailed;
                    return oDataResponse;
                }


                // Property names are matched without regard to case through ToUpper. A value whose
                // runtime type does not match is skipped and its default stays, so a boxed int for
                // ORDER_ID does not pass the long check. If a name appears twice, the later entry
                // wins.
                for (int lnObjectIndex = 0; lnObjectIndex < oDataRequest.objectProperties.Count; lnObjectIndex++)
                {
                    if (oDataRequest.objectProperties[lnObjectIndex].PROPERTY is string)
                    {
                        if ((oDataRequest.objectProperties[lnObjectIndex].PROPERTY.ToString().ToUpper()).Equals("ORDER_ID") && oDataRequest.objectProperties[lnObjectIndex].PROPERTY_VALUE is long)
                        {
                            lnORDER_ID = (long)oDataRequest.objectProperties[lnObjectIndex].PROPERTY_VALUE;
                        }
                        else if ((oDataRequest.objectProperties[lnObjectIndex].PROPERTY.ToString().ToUpper()).Equals("FROM_DATE") && oDataRequest.objectProperties[lnObjectIndex].PROPERTY_VALUE is DateTime)
                        {
                            ldFROM_DATE = (DateTime)oDataRequest.objectProperties[lnObjectIndex].PROPERTY_VALUE;
                        }

                        else if ((oDataRequest.objectProperties[lnObjectIndex].PROPERTY.ToString().ToUpper()).Equals("TO_DATE") && oDataRequest.objectProperties[lnObjectIndex].PROPERTY_VALUE is DateTime)
                        {
                            ldTO_DATE = (DateTime)oDataRequest.objectProperties[lnObjectIndex].PROPERTY_VALUE;
                        }
                        else if ((oDataRequest.objectProperties[lnObjectIndex].PROPERTY.ToString().ToUpper()).Equals("DISTRIBUTION_INTERVAL") && oDataRequest.objectProperties[lnObjectIndex].PROPERTY_VALUE is long)
                        {
                            lnDISTRIBUTION_INTERVAL = (long)oDataRequest.objectProperties[lnObjectIndex].PROPERTY_VALUE;
                        }
                        else if ((oDataRequest.objectProperties[lnObjectIndex].PROPERTY.ToString().ToUpper()).Equals("WEEK_START") && oDataRequest.objectProperties[lnObjectIndex].PROPERTY_VALUE is long)
                        {
                            // The long is kept as its decimal text, because the filter list holds
                            // only strings.
                            lsWEEK_START = Convert.ToString(oDataRequest.objectProperties[lnObjectIndex].PROPERTY_VALUE);
                            lsWEEK_START = lsWEEK_START.Length > 0 ? lsWEEK_START : "null";
                        }
                        else if ((oDataRequest.objectProperties[lnObjectIndex].PROPERTY.ToString().ToUpper()).Equals("DISTRIBUTION_DAY") && oDataRequest.objectProperties[lnObjectIndex].PROPERTY_VALUE is long)
                        {
                            lsDISTRIBUTION_DAY = Convert.ToString(oDataRequest.objectProperties[lnObjectIndex].PROPERTY_VALUE);
                            lsDISTRIBUTION_DAY = lsDISTRIBUTION_DAY.Length > 0 ? lsDISTRIBUTION_DAY : "null";
                        }
                    }
                }


                // The order ID must be positive. A missing ID (still -1) and an explicit 0 both
                // fail with message 2.
                if (lnORDER_ID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null),
                          "", -1, -1, "", (int)CEnumerator.ExceptionType.Handled, null,
                              CEnumerator.MessageType.Error, null,
                              CEnumerator.ReturnCode.ValidationFailed, null);

                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ValidationFailed;
                    return oDataResponse;
                }


                // The dates must come as a pair. Only one of them given fails with message 74,
                // while neither given falls through to the default window.
                if ((ldFROM_DATE != DateTime.MinValue && ldTO_DATE == DateTime.MinValue) || (ldFROM_DATE == DateTime.MinValue && ldTO_DATE != DateTime.MinValue))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 74, null),
                          "", -1, -1, "", (int)CEnumerator.ExceptionType.Handled, null,
                              CEnumerator.MessageType.Error, null,
                              CEnumerator.ReturnCode.ValidationFailed, null);

                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ValidationFailed;
                    return oDataResponse;
                }


                // With no dates given, the window runs from now to three calendar months later.
                // For example, a call on the 10th covers up to the 10th three months on. The time
                // of day is dropped by the date format below.
                if (ldFROM_DATE == DateTime.MinValue)
                {
                    ldFROM_DATE = DateTime.Now;
                    ldTO_DATE = DateTime.Now.AddMonths(3);
                }

                // Each date is formatted as dd-MMM-yyyy with the invariant culture, so the month
                // abbreviation does not depend on the server culture. Each date is wrapped on both
                // sides by the *_NCS_SINGLE_QUOTES_* token. The same window is applied to the
                // plan, forecast and actual date columns.
                lsSPENT_PLAN_FILTER = " AND SPENT_PLAN_DATE BETWEEN " + "*_NCS_SINGLE_QUOTES_*" + ldFROM_DATE.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*" + " AND " + "*_NCS_SINGLE_QUOTES_*" + ldTO_DATE.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*";
                lsSPENT_FORECAST_FILTER = " AND SPENT_FORECAST_DATE BETWEEN " + "*_NCS_SINGLE_QUOTES_*" + ldFROM_DATE.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*" + " AND " + "*_NCS_SINGLE_QUOTES_*" + ldTO_DATE.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*";
                lsSPENT_ACTUAL_FILTER = " AND SPENT_ACTUAL_DATE BETWEEN " + "*_NCS_SINGLE_QUOTES_*" + ldFROM_DATE.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*" + " AND " + "*_NCS_SINGLE_QUOTES_*" + ldTO_DATE.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*";

                // The order of the entries is positional for template 29: order ID, then the plan,
                // forecast and actual filters, then interval, week start and distribution day.
                // Reordering them would change which placeholder each value fills.
                lsFilters = new List<string>();
                lsFilters.Add(lnORDER_ID.ToString());

                lsFilters.Add(lsSPENT_PLAN_FILTER);
                lsFilters.Add(lsSPENT_FORECAST_FILTER);
                lsFilters.Add(lsSPENT_ACTUAL_FILTER);
                // The distribution interval is passed as "-1" when it was not supplied, because
                // the list holds the sentinel text.
                lsFilters.Add(lnDISTRIBUTION_INTERVAL.ToString());
                lsFilters.Add(lsWEEK_START.ToString());
                lsFilters.Add(lsDISTRIBUTION_DAY.ToString());


                // CSQLManager builds the query from BizLogic template 29 and the filter list. The
                // result set is labelled CASHFLOW_SPENT.
                laoSQLClass.Add(new SQLClass()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 29, lsFilters),
                    TableName = "CASHFLOW_SPENT"
                });

                // The list always holds exactly one query at this point, so GetData always runs on
                // this path.
                if (laoSQLClass.Count > 0)
                {
                    oDataResponse = oCDBManager.GetData(laoSQLClass, false);
                }
            }
            catch (Exception lfrmException)
            {
                // Any exception is reported as message 1, with the exception text as its
                // parameter, under the same ValidationFailed status. oDataResponse keeps whatever
                // it held before the throw.
                lsMessageParameter = new List<string>();
                lsMessageParameter.Add(lfrmException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, lsMessageParameter),
                              "", -1, -1, "", (int)CEnumerator.ExceptionType.Handled, null,
                                  CEnumerator.MessageType.Error, null,
                                  CEnumerator.ReturnCode.ValidationFailed, null);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.ValidationFailed;
            }
            finally
            {
                // The exit diagnosis runs on every path, including the early validation returns
                // inside the try.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oCDiagnostics = null;
                oCDBManager = null;
                lsMessageParameter = null;
                lsFilters = null;
                laoSQLClass = null;
            }

            // This returns null on every failure before the query runs; otherwise it returns the
            // response from GetData.
            return oDataResponse;
        }
    }
}
