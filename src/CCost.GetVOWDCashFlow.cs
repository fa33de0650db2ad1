/*
 * Builds and runs one cash-flow query for an order through the partial class CCost.
 * GetVOWDCashFlow reads the order id, an optional date range and three distribution settings from
 * the request's property list and checks them. It turns them into ordered text parameters for SQL
 * template 31 of the ORDER module and passes the resulting query to CDBManager. Failures are
 * reported through moBaton's message list and ProcessStatus rather than by throwing, so a null
 * return must be read together with those messages.
 */
namespace PelvaNix
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using Wrench_DataContract.Utilities;
    using Wrench_FileManager;
    using Wrench_Shared;
    using Wrench_Utilities;
    using Wrench_MessageBank;
    using Wrench_SQLBank;
    using static Wrench_Shared.CEnumerator;

    public partial class CCost
    {
        public DataResponse GetVOWDCashFlow(DataRequest oDataRequest)
        {
            // Created before the try so the finally block can always close the diagnostic,
            // including on the early validation returns.
            CDiagnostics moDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = null;
            List<string> loParamList = null;
            List<string> loParamList0 = null;
            // Stays null on every validation failure, so a null result alone does not say which
            // check failed.
            DataResponse loDataResponse = null;

            List<ProcessDetail> loProcessInfo = new List<ProcessDetail>(); ;
            CUtility moUtilityManager = new CUtility(ref moBaton);
            List<SQLClass> loSQLVariables = null;

            // The -1 sentinel makes a request with no usable ORDER_ID fail the check below.
            long mlProjectId = -1;
            DateTime mdFromDate = DateTime.MinValue;
            DateTime mdToDate = DateTime.MinValue;
            long mlWeek = 1;
            // These defaults are the four-letter text null, not a C# null, and reach the SQL
            // template as literal text when the request leaves them out.
            string msDistDay = "null";
            string msDistInterval = "null";
            string msWhereClause = string.Empty;
            string msWhereClauseForecast = string.Empty;
            string msWhereClauseActual = string.Empty;

            try
            {
                // Start Diagnostic
                moDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                moDBManager = new CDBManager(ref this.moBaton);

                loSQLVariables = new List<SQLClass>();

                // An empty or missing property list returns null at once; the finally block still
                // runs.
                if (oDataRequest.objectProperties == null || oDataRequest.objectProperties.Count < 1)
                {
                    //Missing DataObjectKeyException
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDER, 002));
                    moBaton.Messages.ProcessStatus = -1;
                    return loDataResponse;
                }

                // Get/ Set Request Object's Key Properties to Variables  
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    // Entries whose name is not a string are skipped. Names are matched
                    // case-insensitively through ToUpper. If a name repeats, the last matching
                    // entry wins.
                    if (oDataRequest.objectProperties[i].PROPERTY is string)
                    {
                        switch ((string)Convert.ToString(oDataRequest.objectProperties[i].PROPERTY).ToUpper().ToString())
                        {
                            // Each value must already be boxed as the exact type tested. For
                            // example, an Int32 order id fails the `is long` test and is ignored,
                            // which leaves mlProjectId at -1.
                            case "ORDER_ID":
                                if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                                {
                                    mlProjectId = Convert.ToInt64(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                                }
                                break;
                            case "FROM_DATE":
                                if (oDataRequest.objectProperties[i].PROPERTY_VALUE is DateTime)
                                {
                                    mdFromDate = Convert.ToDateTime(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                                }
                                break;
                            case "TO_DATE":
                                if (oDataRequest.objectProperties[i].PROPERTY_VALUE is DateTime)
                                {
                                    mdToDate = Convert.ToDateTime(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                                }
                                break;
                            // DISTRIBUTION_INTERVAL is stored in mlWeek, which is sent to the
                            // template in the WEEK slot and defaults to 1.
                            case "DISTRIBUTION_INTERVAL":
                                if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                                {
                                    mlWeek = Convert.ToInt64(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                                }
                                break;
                            // WEEK_START is stored in msDistInterval, which is sent in the
                            // WEEK_START slot.
                            case "WEEK_START":
                                if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                                {
                                    msDistInterval = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                                    msDistInterval = msDistInterval.Length > 0 ? msDistInterval : "null";
                                }
                                break;
                            case "DISTRIBUTION_DAY":
                                if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                                {
                                    msDistDay = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                                    msDistDay = msDistDay.Length > 0 ? msDistDay : "null";
                                }
                                break;
                        }
                    }
                }

                // The order id is checked first, so zero, negative or absent ids are rejected
                // before the dates are examined.
                if (mlProjectId < 1)
                {
                    //Missing PPID
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDER, 002));
                    moBaton.Messages.ProcessStatus = -1;
                    return loDataResponse;
                }
                else if (mdFromDate != DateTime.MinValue && mdToDate == DateTime.MinValue || mdFromDate == DateTime.MinValue && mdToDate != DateTime.MinValue )
                {
                    // Only one of the date range values supplied
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDER, 74));
                    moBaton.Messages.ProcessStatus = -1;
                    return loDataResponse;
                }
                else
                {
                    // With neither date supplied, the window runs from today to the same day three
                    // months later, using local time.
                    if (mdFromDate == DateTime.MinValue)
                    {
                        mdFromDate = DateTime.Now;
                        mdToDate = DateTime.Now.AddMonths(3);
                    }

                    // The time part is dropped by the dd-MMM-yyyy format, so the bounds are whole
                    // days. The month abbreviation is the invariant culture's. The placeholder
                    // token stands for the quote marks around each date in the built SQL.
                    msWhereClause =   " AND CERT_PLAN_FINISH_DATE BETWEEN " + "*_ZENDAVO_SINGLE_QUOTES_*" + mdFromDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_ZENDAVO_SINGLE_QUOTES_*" + " AND " + "*_ZENDAVO_SINGLE_QUOTES_*" + mdToDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_ZENDAVO_SINGLE_QUOTES_*";
                    // All three clauses use the same bounds but filter different date columns:
                    // plan finish, forecast finish and actual date.
                    msWhereClauseForecast = " AND CERT_FORECAST_FINISH_DATE BETWEEN " + "*_ZENDAVO_SINGLE_QUOTES_*" + mdFromDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_ZENDAVO_SINGLE_QUOTES_*" + " AND " + "*_ZENDAVO_SINGLE_QUOTES_*" + mdToDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_ZENDAVO_SINGLE_QUOTES_*";
                    msWhereClauseActual =   " AND CERT_ACTUAL_DATE BETWEEN " + "*_ZENDAVO_SINGLE_QUOTES_*" + mdFromDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_ZENDAVO_SINGLE_QUOTES_*" + " AND " + "*_ZENDAVO_SINGLE_QUOTES_*" + mdToDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_ZENDAVO_SINGLE_QUOTES_*";
                }

                //VOWD Cashflow
                loParamList0 = new List<string>();
                // ORDER_ID
                loParamList0.Add(mlProjectId.ToString());
                // whereClause
                loParamList0.Add(msWhereClause);
                // The list position is the contract with template 31: order id, then the plan,
                // forecast and actual clauses, then week, week start and day. Reordering these
                // Adds changes which value fills which slot.
                loParamList0.Add(msWhereClauseForecast);
                loParamList0.Add(msWhereClauseActual);
                //WEEK
                loParamList0.Add(mlWeek.ToString());
                //WEEK_START
                loParamList0.Add(msDistInterval.ToString());
                //DAY_LOCATION
                loParamList0.Add(msDistDay.ToString());

                // Only this one query is queued. Its result comes back under the table name
                // CASHFLOW_VOWD.
                loSQLVariables.Add(new SQLClass() { Query = CSQLManager.GetSQL(Modules.ORDER, 31, loParamList0), TableName = "CASHFLOW_VOWD" });

                // The list always holds one entry at this point, so GetData is always called on
                // this path.
                if (loSQLVariables.Count > 0)
                {
                    loDataResponse = moDBManager.GetData(loSQLVariables, false);
                }
            }
            catch (Exception loEx)
            {
                // An exception adds a message and sets ProcessStatus to failed. The method then
                // returns whatever loDataResponse held, which is null if GetData never finished.
                loParamList = new List<string>();
                // The exception text becomes a parameter of the module's generic error message.
                loParamList.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDER, 001, loParamList));
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                // Closes the diagnostic that was started at the top of the try, on success, on
                // early return or after an exception.
                moDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                // Clears the locals only; moBaton and the response object are unaffected.
                moDiagnosis = null;
                moDBManager = null;
                loParamList = null;
                loParamList0 = null;
                loSQLVariables = null;
            }

            // The caller receives GetData's response, or null on any earlier exit, and should
            // check moBaton.Messages.ProcessStatus for -1.
            return loDataResponse;
        }
    }
}
