/*
 * Checks a booking's task data and then spreads its remaining or budgeted duration over dates
 * using a beta distribution, adding the result to the caller's DataSet as a table named
 * DISTRIBUTION_DTL. BetaDistributeResDetails is the public entry point. It calls
 * ValidateBetaDistributeResDetails, which first calls ValidateDataBetaDistributeResDetails to
 * check the INPUT_MAIN columns. Both the validator and the distributor load the same
 * forecast-details row by BOOKING_ID and read it independently. Failures add a message to
 * moBaton.Messages and return ReturnCode.Failed, and caught exceptions become a generic error
 * message. DISTRIBUTION 0 spreads the plan dates and budgeted duration afresh, while DISTRIBUTION
 * 1 spreads the remaining forecast duration and merges it into existing assignment rows.
 */
using System;
using System.Collections.Generic;
using Wrench_Radar;
using System.Data;
using System.Linq;
using PelvaNix;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Shared.CEnumerator.DBManager;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using DataTypes = Wrench_Shared.CEnumerator.DBManager.DataTypes;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region "Beta Distribution"

        /// <summary>
        /// Returns Success only when CTools.ValidateInputDataTable accepts INPUT_MAIN with
        /// PROCESS_ID and BOOKING_ID present and mandatory; every other path returns Failed.
        /// </summary>
        private ReturnCode ValidateDataBetaDistributeResDetails(DataSet oDsInput)
        {
            var oDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode RC = ReturnCode.Failed;
            string sTableName = string.Empty;
            string sColumns = string.Empty;
            string sMandatoryColumns = string.Empty;
            List<CMessage> lstMessages = null;
            List<string> SQLList = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // A null DataSet gets the Task-module parameter error, while a DataSet with no
                // tables gets the separate no-input-table message.
                if (oDsInput != null)
                {
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, Messages.ERROR_NO_INPUT_TABLE, null, 1));
                        // RC still holds Failed here, and the finally block runs before the
                        // return, so the exit diagnosis is logged.
                        return RC;
                    }

                    lstMessages = new List<CMessage>();
                    var oTools = new CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    sColumns = "PROCESS_ID,BOOKING_ID";
                    sMandatoryColumns = "PROCESS_ID,BOOKING_ID";

                    // The validator may add its messages to lstMessages through the ref argument;
                    // they are moved to the baton in the finally block rather than here.
                    if (oTools.ValidateInputDataTable(Modules.ResourcePlan, ref lstMessages, ref oDsInput, sTableName, sColumns, sMandatoryColumns, null))
                    {
                        RC = ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, Messages.ERRRORINPUTPARAMETERS, null, 1));
                }
            }
            catch (Exception ex)
            {
                SQLList = new List<string>();
                SQLList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, Messages.ERROR, SQLList, 1));
            }
            finally
            {
                // Merging in finally means the validator's messages reach moBaton whether
                // validation passed, failed or threw.
                if (lstMessages != null && lstMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(lstMessages);
                }

                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                lstMessages = null;
                sColumns = null;
                SQLList = null;
            }

            return RC;
        }
        
        /// <summary>
        /// Business checks run in a fixed order: input shape, column validation, task row lookup,
        /// project resource, booking permission, alpha/beta, then mode-specific dates and
        /// durations. The first failure returns Failed, usually after adding one message.
        /// </summary>
        private ReturnCode ValidateBetaDistributeResDetails(DataSet oDsInput)
        {
            var oDiagnostics = new CDiagnostics(ref moBaton);
            var oDBManager = default(CDBManager);
            var oTools = new CTools(ref moBaton);
            ReturnCode RC = ReturnCode.Failed;
            List<string> Params = null;
            List<string> SQLList = null;
            List<string> ValList = null;
            DataSet ds = null;
            DataSet dsProject = null;
            int iTaskUID = -1;
            int iProjectUID = -1;
            int iTaskForecastBetaUID = 0;
            double dAlpha = 0;
            double dBeta = 0;
            int iDistributionMode = -1;
            decimal dBudgetedDuration;
            decimal dForecastDuration;
            decimal dActualDuration;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                oDBManager = new CDBManager(ref moBaton);

                // Repeating the shape check here guarantees that reading Rows[0] of INPUT_MAIN
                // below cannot throw for a missing table or an empty table.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, Messages.ERRRORINPUTPARAMETERS, null, 1));
                    return RC;
                }

                if(ValidateDataBetaDistributeResDetails(oDsInput) == ReturnCode.Failed)
                {
                    return RC;
                }

                // On a parse failure int.TryParse sets iTaskUID to 0, so the query below would run
                // with 0 rather than the -1 initialiser.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_ID"].ToString(), out iTaskUID);

                ds = new DataSet();
                ValList = new List<string>();
                Params = new List<string>();

                Params.Add(iTaskUID.ToString());
                ValList.Add(CSQLManager.GetSQL(Modules.Task, FMSQL.Task.SQLS.Task_BETA_RESOURCE_FORECAST_DETAILS, Params));

                ds = oDBManager.GetData(ValList, false);

                if (ds != null &&  ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // The row's TASK_ID is kept as iProjectUID; it keys the WBS_DETAILS lookup and
                    // the security check.
                    int.TryParse(ds.Tables[0].Rows[0]["TASK_ID"].ToString(), out iProjectUID);
                    int.TryParse(ds.Tables[0].Rows[0]["DISTRIBUTION"].ToString(), out iDistributionMode);
                    // Unparseable alpha or beta values become 0, which the positivity check
                    // further down rejects.
                    double.TryParse(ds.Tables[0].Rows[0]["ALPHA_VALUE"].ToString(), out dAlpha);
                    double.TryParse(ds.Tables[0].Rows[0]["BETA_VALUE"].ToString(), out dBeta);

                    decimal.TryParse(ds.Tables[0].Rows[0]["BUDGETED_DURATION"].ToString(), out dBudgetedDuration);
                    decimal.TryParse(ds.Tables[0].Rows[0]["FORECAST_DURATION"].ToString(), out dForecastDuration);
                    decimal.TryParse(ds.Tables[0].Rows[0]["ACTUAL_DURATION"].ToString(), out dActualDuration);

                    dsProject = new DataSet();

                    // Need valid Project Plan Resource for Resource to be booked.
                    CSQLManager.MakeParm(ref dsProject, "TASK_ID", DataTypes.dbTypeInt32, iProjectUID.ToString(), DBOperators.equal);
                    // Reads BOOK_RESOURCE from WBS_DETAILS filtered on TASK_ID = iProjectUID into
                    // iTaskForecastBetaUID; a result of 0 is treated as no project resource
                    // assigned.
                    oDBManager.GetFieldValue("WBS_DETAILS", "BOOK_RESOURCE", ref iTaskForecastBetaUID, dsProject);

                    if (iTaskForecastBetaUID == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, Messages.ERROR_PROJECT_RESOURCE_NOT_ASSIGNED, null, 1));
                        return RC;
                    }

                    //Security checking start
                    var oSecurity = new CSecurity(ref moBaton);
                    // Booking requires GrantAccess for Task.Security.AllowToBook on this task for
                    // the logged-in user; this method adds no message of its own when access is
                    // refused.
                    SecurityAccess udtSecurityAccessLevel = oSecurity.CheckSecurity<Task.Security>(Objects.Task, iProjectUID, Task.Security.AllowToBook, moBaton.msLoginName);
                    if (udtSecurityAccessLevel != SecurityAccess.GrantAccess)
                    {
                        return RC;
                    }

                    // Both shape parameters must be strictly positive, so alpha 2 with beta 0 is
                    // rejected.
                    if (dAlpha <= 0 || dBeta <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ResourcePlan, Messages.ERROR_BETA_VALUE_NOT_EXIST, null, 1));
                        return RC;
                    }

                    // A DISTRIBUTION value other than 0 or 1 skips every mode-specific check and
                    // passes validation.
                    if (iDistributionMode == 0)     //Budgeted
                    {
                        // A DBNull date converts to an empty string, so a missing plan start or
                        // finish is caught by the length test.
                        if (ds.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Trim().Length == 0 || ds.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString().Trim().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ResourcePlan, Messages.ERROR_CLASSIC_PLAN_REQUIRED, null, 1));
                            return RC;
                        }

                        if (dBudgetedDuration <= decimal.Zero)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ResourcePlan, Messages.ERROR_BUDGETED_DURATION, null, 1));
                            return RC;
                        }
                    }
                    else if (iDistributionMode == 1)        //Forecast
                    {
                        if (ds.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString().Trim().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ResourcePlan, Messages.ERROR_FORECAST_FINISH_DATE, null, 1));
                            return RC;
                        }

                        // The forecast finish date is compared with today's date at day accuracy.
                        // The comparison is strict, so a finish of yesterday fails and a finish of
                        // today passes.
                        if(Convert.ToDateTime(ds.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString()) < Convert.ToDateTime(oTools.GetDate(TimeAccuracy.Day,false,CustomDateFormat.DateOnly)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ResourcePlan, Messages.ERROR_FORECAST_TO_DATE, null, 1));
                            return RC;
                        }

                        // If Distribution = "Forecast" and Forecast Duration = 0, Cant Distribute.
                        if (dForecastDuration <= decimal.Zero)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ResourcePlan, Messages.ERROR_FORECAST_DURATION_EDIT, null, 1));
                            return RC;
                        }

                        // Remaining Duration needs to be Valid.
                        if (dForecastDuration - dActualDuration <= decimal.Zero)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ResourcePlan, Messages.ERROR_REMAINING_DURATION, null, 1));
                            return RC;
                        }
                    }

                }
                else
                {
                    // No forecast-details row exists for this booking, so nothing can be
                    // validated.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ResourcePlan, Messages.ERROR_INCORRECT_TASK_DATA, null, 1));
                    return RC;
                }

                RC = ReturnCode.Success;

            }
            catch (Exception ex)
            {
                SQLList = new List<string>();
                SQLList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, Messages.ERROR, SQLList, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                ds = null;
                ValList = null;
                SQLList = null;
                oDBManager = null;
                Params = null;
                oTools = null;
            }

            return RC;
        }

        /// <summary>
        /// Runs the full validation, reloads the task row, picks the distribution criterion and
        /// calls CUtility.BetaDistribution. It then reshapes the result and appends it to oDsInput.
        /// Renaming through Tables[1] relies on INPUT_MAIN being the only table passed in.
        /// </summary>
        public ReturnCode BetaDistributeResDetails(DataSet oDsInput)
        {
            var oDiagnostics = new CDiagnostics(ref moBaton);
            var oDBManager = default(CDBManager);
            var oTools = new CTools(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            ReturnCode RC = ReturnCode.Failed;
            List<string> Params = null;
            List<string> SQLList = null;
            List<string> ValList = null;
            DataSet ds = null;
            DataSet dsAssignment = new DataSet();
            int iTaskUID = -1;
            int iProjectUID = -1;
            double dAlpha = 0;
            double dBeta = 0;
            int iDistributionMode = -1;
            int iMonthEnd = 0;
            int iWeek = -1;
            int iBudgetMode = -1;
            // Offset used when numbering SL_NO for rows appended in forecast mode; it grows by one
            // per appended row.
            int iWeekDay = 1;
            int btWeekType = -1;
            DateTime tsDistributionDate = DateTime.MinValue;
            DateTime dStartDate;
            DateTime dEndDate;
            DateTime dResourceStartDate = DateTime.MinValue;
            DateTime dResourceEndDate = DateTime.MinValue;
            decimal dBetaDistributionDuration;
            decimal dActualDuration;
            int iBetaInterval = -1;

            // Day is the criterion kept when the row sets no month end, no week and no one-off
            // distribution date.
            Task.BetaDistributionCriteria tBetaDistType = Task.BetaDistributionCriteria.Day;

            DataTable dtBetaDistribution = new DataTable();
            DataColumn colBetaDistributionValue = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                oDBManager = new CDBManager(ref moBaton);

                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, Messages.ERRRORINPUTPARAMETERS, null, 1));

                    return RC;
                }

                if (ValidateBetaDistributeResDetails(oDsInput) == ReturnCode.Failed)
                {
                    return RC;
                }

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_ID"].ToString(), out iTaskUID);
                ds = new DataSet();
                ValList = new List<string>();
                Params = new List<string>();
                Params.Add(iTaskUID.ToString());
                ValList.Add(CSQLManager.GetSQL(Modules.Task, FMSQL.Task.SQLS.Task_BETA_RESOURCE_FORECAST_DETAILS, Params));

                ds = oDBManager.GetData(ValList, false);

                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // Properties of Parameter
                    int.TryParse(ds.Tables[0].Rows[0]["TASK_ID"].ToString(), out iProjectUID);
                    int.TryParse(ds.Tables[0].Rows[0]["DISTRIBUTION"].ToString(), out iDistributionMode);
                    double.TryParse(ds.Tables[0].Rows[0]["ALPHA_VALUE"].ToString(), out dAlpha);
                    double.TryParse(ds.Tables[0].Rows[0]["BETA_VALUE"].ToString(), out dBeta);
                    int.TryParse(ds.Tables[0].Rows[0]["MONTH_END"].ToString(), out iMonthEnd);
                    // Resetting to -1 matters because a failed TryParse yields 0, and 0 would pass
                    // the iWeek >= 0 test and select weekly distribution.
                    if (!int.TryParse(ds.Tables[0].Rows[0]["WEEK"].ToString(), out iWeek)) { iWeek = -1; }
                    int.TryParse(ds.Tables[0].Rows[0]["DISTRIBUTION_INTERVAL"].ToString(), out iBetaInterval);

                    if (ds.Tables[0].Rows[0]["DISTRIBUTION_DATE"].ToString().Trim().Length > 0)
                    {
                        tsDistributionDate = Convert.ToDateTime(ds.Tables[0].Rows[0]["DISTRIBUTION_DATE"].ToString());
                    }

                    int.TryParse(ds.Tables[0].Rows[0]["DISTRIBUTION_MODE"].ToString(), out iBudgetMode);

                    // Precedence is month end, then week, then one-off date. For example,
                    // MONTH_END 1 with WEEK 2 gives Month.
                    if (iMonthEnd == 1)
                    {
                        tBetaDistType = Task.BetaDistributionCriteria.Month;
                    }
                    else if (iWeek >= 0)
                    {
                        tBetaDistType = Task.BetaDistributionCriteria.Week;
                    }
                    else if (tsDistributionDate != DateTime.MinValue)
                    {
                        tBetaDistType = Task.BetaDistributionCriteria.OneOff;
                    }

                    //Distribution = "Budgeted", Then On Change Of Alpha and Beta Value, Distribute Again From Start.
                    if (iDistributionMode == 0)     //Budgeted
                    {
                        // Formatting as "yyyy/MM/dd" and parsing again drops the time of day, so
                        // the distribution works on whole dates. An unparseable value leaves
                        // DateTime.MinValue.
                        DateTime.TryParse(ds.Tables[0].Rows[0]["PLAN_START_DATE"].ToString(), out dStartDate);
                        DateTime.TryParse(dStartDate.ToString("yyyy/MM/dd"), out dStartDate);

                        DateTime.TryParse(ds.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString(), out dEndDate);
                        DateTime.TryParse(dEndDate.ToString("yyyy/MM/dd"), out dEndDate);

                        decimal.TryParse(ds.Tables[0].Rows[0]["BUDGETED_DURATION"].ToString(), out dBetaDistributionDuration);
                        int.TryParse(ds.Tables[0].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), out btWeekType);

                        // The integers read from the row are cast straight to
                        // Task.BetaDistibutionType and Task.BetaTimeInterval. The distributed rows
                        // come back through the ref table argument.
                        if (oUtility.BetaDistribution(dAlpha, dBeta, dStartDate, dEndDate, (Task.BetaDistibutionType)btWeekType, (Task.BetaTimeInterval)iBetaInterval, tBetaDistType, iWeek, tsDistributionDate, dBetaDistributionDuration, decimal.Zero, ref dtBetaDistribution) != ReturnCode.Success)
                        {
                            return RC;
                        }

                        // DISTRIBUTION_MODE 0 keeps the computed VALUE column, renamed
                        // BUDGETED_DURATION. Mode 1 swaps it for a decimal column defaulting to 0,
                        // so every date stays with a zero amount. Any other mode leaves the VALUE
                        // column unrenamed.
                        if(dtBetaDistribution.Columns.Contains("VALUE"))
                        {
                            if(iBudgetMode == 0)
                            {
                                dtBetaDistribution.Columns["VALUE"].ColumnName = "BUDGETED_DURATION";
                            }
                            else if(iBudgetMode == 1)
                            {
                                dtBetaDistribution.Columns.Remove("VALUE");

                                colBetaDistributionValue = new DataColumn();
                                colBetaDistributionValue.ColumnName = "BUDGETED_DURATION";
                                colBetaDistributionValue.DataType = typeof(decimal);
                                colBetaDistributionValue.DefaultValue = 0;

                                dtBetaDistribution.Columns.Add(colBetaDistributionValue);
                            }
                        }

                        if(dtBetaDistribution.Columns.Contains("DATE"))
                        {
                            dtBetaDistribution.Columns["DATE"].ColumnName = "DISTRIBUTION_DATE";
                        }

                        // The distribution table is added and then renamed through index 1 to
                        // DISTRIBUTION_DTL.
                        oDsInput.Tables.Add(dtBetaDistribution);

                        oDsInput.Tables[1].TableName = "DISTRIBUTION_DTL";
                    }
                    else if (iDistributionMode == 1)     //Forecast
                    {
                        // Existing assignment rows for the booking are loaded so that new dates
                        // can be merged into them instead of duplicated.
                        ValList = new List<string>();
                        Params = new List<string>();
                        Params.Add(iTaskUID.ToString());
                        ValList.Add(CSQLManager.GetSQL(Modules.Task, FMSQL.Task.SQLS.TASK_BETA_RESOURCE, Params));
                        dsAssignment = oDBManager.GetData(ValList, false);

                        // The start is the date oTools.GetDate returns at month accuracy, moved
                        // later to FORECAST_START_DATE when that is later. An empty or unparseable
                        // forecast start leaves dResourceStartDate at MinValue, which never wins.
                        DateTime.TryParse(oTools.GetDate(TimeAccuracy.Month, false, CustomDateFormat.DateOnly), out dStartDate);
                        if (ds.Tables[0].Rows[0]["FORECAST_START_DATE"] != null)
                        {
                            DateTime.TryParse(ds.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString(), out dResourceStartDate);

                            if (dResourceStartDate > dStartDate)
                            {
                                dStartDate = dResourceStartDate;
                            }
                        }
                        

                        DateTime.TryParse(ds.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out dEndDate);
                        decimal.TryParse(ds.Tables[0].Rows[0]["FORECAST_DURATION"].ToString(), out dBetaDistributionDuration);
                        DateTime.TryParse(dEndDate.ToString("yyyy/MM/dd"), out dEndDate);

                        decimal.TryParse(ds.Tables[0].Rows[0]["ACTUAL_DURATION"].ToString(), out dActualDuration);
                        int.TryParse(ds.Tables[0].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), out btWeekType);

                        // Only the unconsumed part is spread. For example, FORECAST_DURATION 10
                        // and ACTUAL_DURATION 4 distribute 6.
                        dBetaDistributionDuration = dBetaDistributionDuration - dActualDuration;

                        if (oUtility.BetaDistribution(dAlpha, dBeta, dStartDate, dEndDate, (Task.BetaDistibutionType)btWeekType, (Task.BetaTimeInterval)iBetaInterval, tBetaDistType, iWeek, tsDistributionDate, dBetaDistributionDuration, decimal.Zero, ref dtBetaDistribution) != ReturnCode.Success)
                        {
                            return RC;
                        }

                        if (dtBetaDistribution != null && dtBetaDistribution.Rows.Count > 0)
                        {
                            if (dsAssignment != null && dsAssignment.Tables.Count > 0 && dsAssignment.Tables[0].Rows.Count > 0)
                            {
                                // The latest existing assignment date is kept in dResourceEndDate
                                // for the overlap check. Every existing FORECAST_DURATION is then
                                // cleared, so only dates matched below get values again.
                                DataRow[] dr = dsAssignment.Tables[0].Select("DISTRIBUTION_DATE = MAX(DISTRIBUTION_DATE)");
                                DateTime.TryParse(dr[0]["DISTRIBUTION_DATE"].ToString(), out dResourceEndDate);

                                dsAssignment.Tables[0].Rows.OfType<DataRow>().ToList().ForEach(r =>
                                {
                                    r["FORECAST_DURATION"] = DBNull.Value;
                                });
                            }

                            for (int add = 0; add < dtBetaDistribution.Rows.Count; add++)
                            {
                                if (dsAssignment != null && dsAssignment.Tables.Count > 0 && dsAssignment.Tables[0].Rows.Count > 0)
                                {
                                    // Matching uses the date's string form inside the Select
                                    // filter, so an existing row matches only when its date
                                    // compares equal to that text.
                                    DataRow[] dr = dsAssignment.Tables[0].Select("DISTRIBUTION_DATE = '" + dtBetaDistribution.Rows[add]["DATE"].ToString() + "'");

                                    if (dr != null && dr.Length != 0)
                                    {
                                        if(iBudgetMode == 0)
                                        {
                                            dr[0]["FORECAST_DURATION"] = dtBetaDistribution.Rows[add]["VALUE"];
                                        }
                                        else if(iBudgetMode == 1)
                                        {
                                            dr[0]["FORECAST_DURATION"] = 0;
                                        }

                                        // A matched date updates the existing row in place and is
                                        // not appended as a new row.
                                        continue;
                                    }

                                    DateTime.TryParse(dtBetaDistribution.Rows[add]["DATE"].ToString(), out dResourceStartDate);

                                    // An unmatched new date falls before the latest existing
                                    // assignment and before the forecast end. For example, with
                                    // existing rows up to the 31st, a new unmatched 15th and an
                                    // end on the 30th, the method stops without adding
                                    // DISTRIBUTION_DTL.
                                    if (dResourceEndDate > dResourceStartDate && dResourceStartDate < dEndDate)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ResourcePlan, Messages.ERROR_ASSIGNMENT_EXIST, null, 1));
                                        return RC;
                                    }
                                }

                                // NewRow needs dsAssignment to hold a table. This holds when the
                                // assignment query returned one, even with no rows.
                                DataRow row = dsAssignment.Tables[0].NewRow();

                                // The row count and iWeekDay both rise by one per appended row.
                                // With 3 existing rows, SL_NO becomes 4, then 6, then 8.
                                row["SL_NO"] = dsAssignment.Tables[0].Rows.Count + iWeekDay;
                                row["DISTRIBUTION_DATE"] = dtBetaDistribution.Rows[add]["DATE"];

                                if(iBudgetMode == 0)
                                {
                                    row["FORECAST_DURATION"] = dtBetaDistribution.Rows[add]["VALUE"];
                                }
                                else if (iBudgetMode == 1)
                                {
                                    row["FORECAST_DURATION"] = 0;
                                }

                                dsAssignment.Tables[0].Rows.Add(row);
                                iWeekDay++;
                            }

                            // A DataTable already owned by dsAssignment cannot be added to another
                            // DataSet, so a copy is added and renamed DISTRIBUTION_DTL.
                            oDsInput.Tables.Add(dsAssignment.Tables[0].Copy());
                            oDsInput.Tables[1].TableName = "DISTRIBUTION_DTL";
                        }
                    }
                }

                // Success is also returned when the mode is neither 0 nor 1, or when the forecast
                // distribution yields no rows; in those cases no DISTRIBUTION_DTL table is added.
                RC = ReturnCode.Success;

            }
            catch (Exception ex)
            {
                // The exception text is passed as the message parameter, and RC remains Failed.
                SQLList = new List<string>();
                SQLList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Task, Messages.ERROR, SQLList, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                ds = null;
                ValList = null;
                SQLList = null;
                oDBManager = null;
                Params = null;
                oTools = null;
                oUtility = null; 
            }

            return RC;
        }

        #endregion "Beta Distribution"

    }
}
