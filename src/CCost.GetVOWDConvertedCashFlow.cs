/*
 * Builds and runs one cash-flow query for an order within a date window and returns the result
 * set. It reads the order id, the date range and three numeric options from the request's property
 * list, then checks them. It turns the dates into three range clauses and passes those, with the
 * other values, as an ordered parameter list to SQL template 32 of the Cost module. It hands the
 * query to the database manager under the table name CASHFLOW_VOWD_CONVERTED. Errors go into
 * moBaton.Messages, and diagnostics mark the start and end of every call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace PelvaNix
{
    public partial class CCost
    {

        #region Public Methods

        /// <summary>
        /// Returns null on any validation failure or exception, with the reason added to
        /// moBaton.Messages. Validation failures and the catch path also set ProcessStatus to -1.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetVOWDConvertedCashFlow(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            var oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            var oDBManager = (Wrench_Utilities.CDBManager)null;
            List<string> loStrings = (List<string>)null;
            List<string> loParameters = (List<string>)null;
            Wrench_DataContract.Utilities.DataResponse loDataResponse = (Wrench_DataContract.Utilities.DataResponse)null;
            var loProcessDetail = new List<Wrench_DataContract.Utilities.ProcessDetail>();
            var loUtility = new CUtility(ref moBaton);
            var lsSQL = string.Empty;
            List<Wrench_DataContract.Utilities.SQLClass> loSQLClass = (List<Wrench_DataContract.Utilities.SQLClass>)null;
            // -1 marks an order id that was not supplied; anything below 1 is rejected after the
            // property scan.
            long lnResourceId = -1;
            // DateTime.MinValue marks a date that was not supplied, and the range check below
            // relies on it.
            var ldFrmDate = DateTime.MinValue;
            var ldToDate = DateTime.MinValue;
            // Defaults to 1 when DISTRIBUTION_INTERVAL is not supplied.
            var lnResourceWorkMultiplier = 1L;
            // The literal text "null", not a null reference, is passed to the SQL template when
            // WEEK_START is not supplied; the same holds for the DISTRIBUTION_DAY value below.
            var NextCalcType = "null";
            var lsResourceWorkUnitType = "null";
            var lsFrmDateClause = string.Empty;
            var lsToDateClause = string.Empty;
            var lsDateClause = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.StartProcess);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                loSQLClass = new List<Wrench_DataContract.Utilities.SQLClass>();
                // A missing or empty property list fails with message 2 before any other check.
                if (oDataRequest.objectProperties is null || oDataRequest.objectProperties.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Cost, 2, null, 1), MessageLocation: "", MessageLine: -1, MessageColumn: -1, Terminator: "", MessageLevel: 1, iErrorCode: null, MessageType: Wrench_Shared.CEnumerator.MessageType.Error_3, iRowNumber: null, returnCode: Wrench_Shared.CEnumerator.ReturnCode.Failure);
                    moBaton.Messages.ProcessStatus = -1;
                    return loDataResponse;
                }

                // Property names are matched case-insensitively, and a value is taken only if its
                // runtime type matches. An ORDER_ID given as an int rather than a long is ignored,
                // and the id stays -1. When a name repeats, the last matching entry wins.
                for (int i = 0, loopTo = oDataRequest.objectProperties.Count - 1; i <= loopTo; i++)
                {
                    if (oDataRequest.objectProperties[i].PROPERTY is string)
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("ORDER_ID") && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            lnResourceId = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("FROM_DATE") && oDataRequest.objectProperties[i].PROPERTY_VALUE is DateTime)
                        {
                            ldFrmDate = (DateTime)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("TO_DATE") && oDataRequest.objectProperties[i].PROPERTY_VALUE is DateTime)
                        {
                            ldToDate = (DateTime)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("DISTRIBUTION_INTERVAL") && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            lnResourceWorkMultiplier = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("WEEK_START") && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            // The long value is stored as its decimal text, so 7 becomes "7".
                            NextCalcType = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            NextCalcType = NextCalcType.Length > 0 ? NextCalcType : "null";
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("DISTRIBUTION_DAY") && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            lsResourceWorkUnitType = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            lsResourceWorkUnitType = lsResourceWorkUnitType.Length > 0 ? lsResourceWorkUnitType : "null";
                        }
                    }
                }

                // Covers a missing ORDER_ID and an explicit zero or negative id alike, reporting
                // the same message 2 as an empty property list.
                if (lnResourceId < 1L)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Cost, 2, null, 1), MessageLocation: "", MessageLine: -1, MessageColumn: -1, Terminator: "", MessageLevel: 1, iErrorCode: null, MessageType: Wrench_Shared.CEnumerator.MessageType.Error_3, iRowNumber: null, returnCode: Wrench_Shared.CEnumerator.ReturnCode.Failure);
                    moBaton.Messages.ProcessStatus = -1;
                    return loDataResponse;
                }

                // Exactly one supplied date is an error (message 74). For example, a FROM_DATE
                // with no TO_DATE fails here, while supplying neither date falls through to the
                // default window.
                if (ldFrmDate != DateTime.MinValue && ldToDate == DateTime.MinValue || ldFrmDate == DateTime.MinValue && ldToDate != DateTime.MinValue)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Cost, 74, null, 1), MessageLocation: "", MessageLine: -1, MessageColumn: -1, Terminator: "", MessageLevel: 1, iErrorCode: null, MessageType: Wrench_Shared.CEnumerator.MessageType.Error_3, iRowNumber: null, returnCode: Wrench_Shared.CEnumerator.ReturnCode.Failure);
                    moBaton.Messages.ProcessStatus = -1;
                    return loDataResponse;
                }

                else if (ldFrmDate == DateTime.MinValue)
                {
                    // With no dates given, the window runs from now to three months ahead. For
                    // example, a call on 10 January spans 10 January to 10 April.
                    ldFrmDate = DateTime.Now;
                    ldToDate = DateTime.Now.AddMonths(3);
                }

                // All three clauses use the same window, one each for the plan, forecast and
                // actual finish date columns. Each date is formatted as dd-MMM-yyyy with the
                // invariant culture, so month names stay in English on any server locale, and each
                // date is wrapped in the marker token.
                lsFrmDateClause = " AND CERT_PLAN_FINISH_DATE BETWEEN " + "*_NCS_SINGLE_QUOTES_*" + ldFrmDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*" + " AND " + "*_NCS_SINGLE_QUOTES_*" + ldToDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*";
                lsToDateClause = " AND CERT_FORECAST_FINISH_DATE BETWEEN " + "*_NCS_SINGLE_QUOTES_*" + ldFrmDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*" + " AND " + "*_NCS_SINGLE_QUOTES_*" + ldToDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*";
                lsDateClause = " AND CERT_ACTUAL_DATE BETWEEN " + "*_NCS_SINGLE_QUOTES_*" + ldFrmDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*" + " AND " + "*_NCS_SINGLE_QUOTES_*" + ldToDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*";

                // GetSQL receives these values in the order they are added here. Reordering them
                // changes which value the template sees in each position.
                loParameters = new List<string>();
                loParameters.Add(lnResourceId.ToString());
                loParameters.Add(lsFrmDateClause);
                loParameters.Add(lsToDateClause);
                loParameters.Add(lsDateClause);
                loParameters.Add(lnResourceWorkMultiplier.ToString());
                loParameters.Add(NextCalcType.ToString());
                loParameters.Add(lsResourceWorkUnitType.ToString());

                // The table name labels the result set in the response returned by GetData.
                loSQLClass.Add(new Wrench_DataContract.Utilities.SQLClass()
                {
                    Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Cost, 32, loParameters),
                    TableName = "CASHFLOW_VOWD_CONVERTED"
                });

                if (loSQLClass.Count > 0)
                    loDataResponse = oDBManager.GetData(loSQLClass, false);
            }

            catch (Exception ex)
            {
                // Any exception, from reading the properties to running the query, is reported
                // through message 1 with the exception text. The method then returns null.
                loStrings = new List<string>();
                loStrings.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Cost, 1, loStrings, 1), MessageLocation: "", MessageLine: -1, MessageColumn: -1, Terminator: "", MessageLevel: 1, iErrorCode: null, MessageType: Wrench_Shared.CEnumerator.MessageType.Error_3, iRowNumber: null, returnCode: Wrench_Shared.CEnumerator.ReturnCode.Failure);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                // The finally block also runs on the early validation returns, so the
                // end-of-process diagnosis is logged on every path.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Endprocess);
                oDiagnostics = null;
                oDBManager = null;
                loStrings = null;
                loParameters = null;
                loSQLClass = null;
            }
            // This holds the GetData result on success and null if an exception was caught.
            return loDataResponse;
        }

        #endregion


    }
}
