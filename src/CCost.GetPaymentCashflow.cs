/*
 * Builds and runs a single cashflow-payment query for one order within a date window, and returns
 * its result set as a DataResponse. GetPaymentCashflow reads order id, dates and distribution
 * settings from the request's property list, validates them, and turns the dates into three
 * date-range SQL fragments (planned, forecast, actual). Those fragments and the other values go
 * into a parameter list that CSQLManager.GetSQL turns into the query, which CDBManager.GetData
 * runs. Every failure is reported through moBaton.Messages with ProcessStatus set to FAIL, and the
 * method returns null instead of throwing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Gets all planned, forecast and actual values along with the given parameters.
        /// </summary>
        public DataResponse GetPaymentCashflow(DataRequest oDataRequest)
        {
            #region "local variables"
            // The diagnostics, utility and DB manager objects all take moBaton by reference, so
            // they share the baton whose Messages collection carries every error this method
            // reports.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oTerminators = null;
            List<string> oParameters = null;
            DataResponse oDataResponse = null;
            CUtility oUtility = new CUtility(ref moBaton);

            List<SQLClass> oSQLClass = null;
            // These start at sentinel values (-1, DateTime.MinValue). Validation below uses them
            // to tell "not supplied" apart from a real value.
            Int64 mlOrderId = -1;
            DateTime mdFromDate = DateTime.MinValue;
            DateTime mdToDate = DateTime.MinValue;
            Int64 mlUpdatedBy = -1;
            // The default is the text "null" rather than an empty string, so an unsupplied value
            // still reaches the parameter list as that word.
            string msDistributionInterval = "null";
            string msDistributionDay = "null";
            string msIVSPhraseForPlanned = string.Empty;
            string msIVSPhraseForForecasted = string.Empty;
            string msIVSPhraseForActual = string.Empty;
            #endregion

            try
            {
                // The matching End call sits in the finally block, so it also runs after each
                // early return inside this try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                oDBManager = new CDBManager(ref moBaton);
                oSQLClass = new List<SQLClass>();
                // An empty or null property list fails with ORDER_DETAIL_REQUIRED before any parsing.
                if (oDataRequest.objectProperties == null || (oDataRequest.objectProperties as List<ObjectProperty>)?.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CCONTROL, CEnumerator.MessageId.ORDER_DETAIL_REQUIRED), string.Empty, -1, -1,

                            Terminator: string.Empty);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAIL;
                    return oDataResponse;
                }

                #region "Processing Incoming Properties"
                // If objectProperties is set but is not a List<ObjectProperty>, the cast yields
                // null and the check above lets it through. The Count access here then throws, and
                // the catch block reports it as an EXCEPTION message.
                for (int liRecord = 0; liRecord < (oDataRequest.objectProperties as List<ObjectProperty>).Count; liRecord++)
                {
                    if ((oDataRequest.objectProperties as List<ObjectProperty>)[liRecord].PROPERTY is string)
                    {
                        // Property names are matched case-insensitively through ToUpper. If a name
                        // appears twice, the later record overwrites the earlier value. Records
                        // with unknown names or non-string names are skipped.
                        switch ((((oDataRequest.objectProperties as List<ObjectProperty>)[liRecord].PROPERTY as string).ToUpper()).ToString())
                        {
                            case "ORDER_ID":
                                // Only a boxed Int64 is accepted. An Int32 order id of 42, for
                                // example, fails this type test, leaves mlOrderId at -1, and the
                                // request is then rejected with ORDER_DETAIL_REQUIRED.
                                if ((oDataRequest.objectProperties as List<ObjectProperty>)[liRecord].PROPERTY_VALUE is Int64)
                                {
                                    mlOrderId = Convert.ToInt64((oDataRequest.objectProperties as List<ObjectProperty>)[liRecord].PROPERTY_VALUE);
                                }
                                break;

                            case "FROM_DATE":
                                if ((oDataRequest.objectProperties as List<ObjectProperty>)[liRecord].PROPERTY_VALUE is DateTime)
                                {
                                    mdFromDate = Convert.ToDateTime((oDataRequest.objectProperties as List<ObjectProperty>)[liRecord].PROPERTY_VALUE);
                                }
                                break;

                            case "TO_DATE":
                                if ((oDataRequest.objectProperties as List<ObjectProperty>)[liRecord].PROPERTY_VALUE is DateTime)
                                {
                                    mdToDate = Convert.ToDateTime((oDataRequest.objectProperties as List<ObjectProperty>)[liRecord].PROPERTY_VALUE);
                                }
                                break;

                            case "DISTRIBUTION_INTERVAL":
                                if ((oDataRequest.objectProperties as List<ObjectProperty>)[liRecord].PROPERTY_VALUE is Int64)
                                {
                                    mlUpdatedBy = Convert.ToInt64((oDataRequest.objectProperties as List<ObjectProperty>)[liRecord].PROPERTY_VALUE);
                                }
                                break;

                            case "WEEK_START":
                                if ((oDataRequest.objectProperties as List<ObjectProperty>)[liRecord].PROPERTY_VALUE is Int64)
                                {
                                    msDistributionInterval = Convert.ToString((oDataRequest.objectProperties as List<ObjectProperty>)[liRecord].PROPERTY_VALUE);
                                    msDistributionInterval = msDistributionInterval.Length > 0 ? msDistributionInterval : "null";
                                }
                                break;

                            case "DISTRIBUTION_DAY":
                                if ((oDataRequest.objectProperties as List<ObjectProperty>)[liRecord].PROPERTY_VALUE is Int64)
                                {
                                    msDistributionDay = Convert.ToString((oDataRequest.objectProperties as List<ObjectProperty>)[liRecord].PROPERTY_VALUE);
                                    msDistributionDay = msDistributionDay.Length > 0 ? msDistributionDay : "null";
                                }
                                break;
                        }
                    }
                }
                #endregion "Processing Incoming Properties"

                #region "Validate"
                // This catches both a missing ORDER_ID and a non-positive one. The return leaves
                // oDataResponse null, and the finally block still runs.
                if (mlOrderId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CCONTROL, CEnumerator.MessageId.ORDER_DETAIL_REQUIRED), string.Empty, -1, -1,

                            Terminator: string.Empty);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAIL;
                    return oDataResponse;
                }

                // Because && binds tighter than ||, this fails only when exactly one of the two
                // dates was supplied. Both or neither are allowed through.
                if (mdFromDate != DateTime.MinValue && mdToDate == DateTime.MinValue || mdFromDate == DateTime.MinValue && mdToDate != DateTime.MinValue)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CCONTROL, CEnumerator.MessageId.PROVIDE_FROM_AND_TO_DATE), string.Empty, -1, -1,

                            Terminator: string.Empty);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAIL;
                    return oDataResponse;
                }
                #endregion "Validate"

                #region "Set default dates if no dates are provided"
                // When neither date is given, the window runs from now to three calendar months
                // later. The time of day is dropped later by the dd-MMM-yyyy format.
                if (mdFromDate == DateTime.MinValue && mdToDate == DateTime.MinValue)
                {
                    mdFromDate = DateTime.Now;
                    mdToDate = DateTime.Now.AddMonths(3);
                }
                #endregion "Set default dates if no dates are provided"

                // Each fragment has the form " AND <column> BETWEEN 'from' AND 'to'", wrapped in
                // CConstant.sSqlSingleQuotesTag. InvariantCulture keeps the month abbreviation
                // independent of the server's culture. The three lines differ only in the column
                // they filter.
                msIVSPhraseForPlanned = " AND SPENT_PLAN_DATE BETWEEN " + CConstant.sSqlSingleQuotesTag + "" + mdFromDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "" + CConstant.sSqlSingleQuotesTag + " AND " + CConstant.sSqlSingleQuotesTag + "" + mdToDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "" + CConstant.sSqlSingleQuotesTag + "";
                msIVSPhraseForForecasted = " AND SPENT_FORECAST_DATE BETWEEN " + CConstant.sSqlSingleQuotesTag + "" + mdFromDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "" + CConstant.sSqlSingleQuotesTag + " AND " + CConstant.sSqlSingleQuotesTag + "" + mdToDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "" + CConstant.sSqlSingleQuotesTag + "";
                msIVSPhraseForActual = " AND SPENT_ACTUAL_DATE BETWEEN " + CConstant.sSqlSingleQuotesTag + "" + mdFromDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "" + CConstant.sSqlSingleQuotesTag + " AND " + CConstant.sSqlSingleQuotesTag + "" + mdToDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "" + CConstant.sSqlSingleQuotesTag + "";

                // The list carries no names, so GetSQL sees each value only by its position: order
                // id, the three date fragments, then the three remaining values. Inserting or
                // reordering an entry shifts every later position.
                oParameters = new List<string>();
                oParameters.Add(Convert.ToString(mlOrderId));
                oParameters.Add(msIVSPhraseForPlanned);
                oParameters.Add(msIVSPhraseForForecasted);
                oParameters.Add(msIVSPhraseForActual);
                oParameters.Add(mlUpdatedBy.ToString());
                oParameters.Add(msDistributionInterval.ToString());
                oParameters.Add(msDistributionDay.ToString());


                // The result table is named CASHFLOW_PAYMENT, which is how the returned data set
                // labels this query's rows.
                oSQLClass.Add(new SQLClass()
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.CCONTROL, CEnumerator.SQLId.SP_GET_CASHFLOW_PAYMENT, oParameters),
                    TableName = "CASHFLOW_PAYMENT"
                });

                // The list always holds the one entry added just above, so GetData runs on every
                // path that reaches this point.
                if (oSQLClass.Count > 0)
                {
                    oDataResponse = oDBManager.GetData(oSQLClass);
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed as a terminator value into the EXCEPTION message.
                // oDataResponse stays null unless GetData had already returned before the failure.
                oTerminators = new List<string>();
                oTerminators.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CCONTROL, CEnumerator.MessageId.EXCEPTION, oTerminators), string.Empty, -1, -1,

                            Terminator: string.Empty);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAIL;
            }
            finally
            {
                // This runs after success, after each validation return and after an exception
                // alike, closing the diagnosis opened at Begin. The following lines only drop
                // local references.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                oTerminators = null;
                oParameters = null;
                oSQLClass = null;
            }

            // The result is null on every failure path, so callers must check
            // moBaton.Messages.ProcessStatus as well as the returned value.
            return oDataResponse;

        }

    }
}
