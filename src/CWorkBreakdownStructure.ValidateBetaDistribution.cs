/*
 * Checks whether one task may receive a beta distribution. It reads the task and its related rows
 * with four SQL bank queries in a single GetData call, then tests status, progress type,
 * quantities, alpha and beta values, distribution type, interval, distribution date and summary
 * settings. Most failed checks add an error message to moBaton.Messages and clear a validity flag,
 * so one call can report several problems; a few checks return at once instead. When iDistribution
 * is 0 or 1, the plan or forecast distribution check of the same class runs afterwards and can
 * also fail the call. The result is Success only when every check passed; otherwise, including
 * after any exception, it is Failed and the reasons are in moBaton.Messages.
 */
namespace PelvaNix
{
    using System;

    /// <summary>
    /// Work breakdown structure bizlogic.
    /// </summary>
    public partial class CWorkBreakdownStructure
    {
        #region "Class Variables"


        #endregion

        #region ValidateBetaDistribution

        /// <summary>
        /// Validates that the current task is ready for beta update.
        /// </summary>
        /// <param name="iTaskId"></param>
        /// <param name="iDistribution"></param>
        /// <returns>Success/Failure</returns>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateBetaDistribution(int iTaskId, int iDistribution)
        {
            Wrench_Utilities.CDiagnostics loDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // Starts as Failed and is changed to Success only at the very end of the try, so every
            // early return and the catch path report Failed.
            Wrench_Shared.CEnumerator.ReturnCode leReturn = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            System.Data.DataSet loDS = null;
            decimal ldPercentComplete = 0, ldQuantityBudgeted = 0, ldAlpha, ldBeta, ldQuantityActual;
            int liProgressType = 0, liBetaType = 0, liBetaInterval = 0, liValidate = 1, liStatus = 0;
            System.Collections.Generic.List<string> loCustomParams = null, loSqlParams = null, loErrorParams = null;
            Wrench_Utilities.CDBManager loDB;
            System.DateTime ldtDate = System.DateTime.MinValue;
            // -1 marks these as not read; WEEK and MONTH_END keep -1 when their columns are
            // DBNull, which the interval checks below treat as out of range and not equal to 1.
            int liWeek = -1, liMonthEnd = -1, liIsSummary = -1, liPlanningMode = -1;
            // MinValue is used as "no date"; the forecast range test relies on ldtFinishActual
            // staying MinValue when no actual finish was read.
            System.DateTime ldtPlanStartDate = System.DateTime.MinValue, ldtPlanFinishDate = System.DateTime.MinValue,
                            ldtStartForecast = System.DateTime.MinValue, ldtFinishForecast = System.DateTime.MinValue,
                            ldtFinishActual = System.DateTime.MinValue;

            try
            {
                // The diagnostics object and the DB manager share moBaton by reference; this start
                // call is paired with the End call in finally, which runs on every exit including
                // the early returns.
                loDiag.WrenchDiagnosis();

                loDB = new Wrench_Utilities.CDBManager(ref moBaton);

                // Non-positive ids are rejected before any query, with the same message used when
                // no task row comes back.
                if (iTaskId <= 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                                                                   CClass7BizMessage.MISSING_TASK_ID).ToString(), "",
                                        -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                    return leReturn;
                }

                #region "Validate Task and Distribution"

                loDS = new System.Data.DataSet();

                // go and get task and distributions
                loSqlParams = new System.Collections.Generic.List<string>();
                // The single task id parameter is shared by all four queries.
                loSqlParams.Add(iTaskId.ToString());

                loCustomParams = new System.Collections.Generic.List<string>();
                // The four statements are read back by index as tables 0 to 3: table 0 is the task
                // row used by most checks, any row in table 1 blocks the update outright, table 2
                // supplies ACTUAL_VALUE for quantity tasks, and rows in table 3 decide whether
                // ACT_FINISH_DATE is used.
                loCustomParams.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                 4, loSqlParams));
                loCustomParams.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                308, loSqlParams));
                loCustomParams.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                309, loSqlParams));
                loCustomParams.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                310, loSqlParams));

                // GetData may return null or fewer tables, which the guards below test before
                // indexing.
                loDS = loDB.GetData(loCustomParams);

                // If the task row is missing, every check is skipped and liValidate is cleared, so
                // the method returns Failed.
                if (loDS != null && loDS.Tables.Count > 0 && loDS.Tables[0].Rows.Count > 0)
                {
                    // Any row in the second table ends validation immediately; unlike the checks
                    // after it, no further messages are collected.
                    if (loDS.Tables.Count > 1 && loDS.Tables[1].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                                CClass7BizMessage.SUB_TASK_NOT_UPDATABLE).ToString(),
                                                "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                        return leReturn;
                    }
                    #region "Validate PercentComplete"
                    // TryParse leaves 0 when a column is empty or not numeric, so an unreadable
                    // status or percentage passes these checks. Status 4 is tested before the
                    // percentage, so a paused task that is also at exactly 100 percent gets only
                    // the on-hold message.
                    Int32.TryParse(loDS.Tables[0].Rows[0]["STATUS"].ToString(), out liStatus);
                    decimal.TryParse(loDS.Tables[0].Rows[0]["PERCENT_COMPLETED"].ToString(), out ldPercentComplete);

                    if (liStatus == 4)    // Checking Paused Status
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                             CClass7BizMessage.VALIDATE_BETA_STATUS_ON_HOLD).ToString(), "",
                                            -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                        liValidate = 0;
                    }
                    else if (ldPercentComplete == 100)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                             CClass7BizMessage.VALIDATE_BETA_PERCENT_COMPLETE).ToString(), "",
                                            -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                        liValidate = 0;
                    }
                    #endregion
                    #region "Validate Quantity Budgeted"
                    // Percent-complete and time-based progress types are rejected here; quantity
                    // tasks are further checked for a positive budget, and ETC tasks must use the
                    // Dollar distribution type below.
                    Int32.TryParse(loDS.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out liProgressType);
                    if (liProgressType == (Int32)Wrench_Shared.CEnumerator.WorkBreakdownStructureProgressType.PercentComplete ||
                        liProgressType == (Int32)Wrench_Shared.CEnumerator.WorkBreakdownStructureProgressType.TimeBased)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                             CClass7BizMessage.VALIDATE_BETA_PROGRESS_TYPE).ToString(), "",
                                            -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                        liValidate = 0;
                    }

                    // The budget is parsed for every progress type because the quantity-actual
                    // check near the end compares against it; a budget of 0 or less is an error
                    // only for quantity tasks.
                    decimal.TryParse(loDS.Tables[0].Rows[0]["BUDGETED_QUANTITY"].ToString(), out ldQuantityBudgeted);
                    if (liProgressType == (Int32)Wrench_Shared.CEnumerator.WorkBreakdownStructureProgressType.Quantity && ldQuantityBudgeted <= 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                             CClass7BizMessage.VALIDATE_BETA_QUANTITY_BUDGETED).ToString(), "",
                                            -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                        liValidate = 0;
                    }
                    #endregion
                    #region "Validate Alpha and Beta"
                    // An empty value (DBNull also gives an empty string) means missing; otherwise
                    // alpha must lie in 1 to 99 inclusive. Text that does not parse leaves ldAlpha
                    // at 0 and gets the invalid message; for example 0.5 or 100 fails while 1 and
                    // 99 pass.
                    if (loDS.Tables[0].Rows[0]["ALPHA_VALUE"].ToString().Length == 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                             CClass7BizMessage.VALIDATE_BETA_ALPHA_MISSING).ToString(), "",
                                            -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                        liValidate = 0;
                    }
                    else
                    {
                        decimal.TryParse(loDS.Tables[0].Rows[0]["ALPHA_VALUE"].ToString(), out ldAlpha);
                        if (ldAlpha < 1 || ldAlpha > 99)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                                 CClass7BizMessage.VALIDATE_BETA_ALPHA_INVALID).ToString(), "",
                                                -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                            liValidate = 0;
                        }
                    }

                    // Beta follows the same rules as alpha: empty is missing, and anything outside
                    // 1 to 99 after parsing, including unparsable text, is invalid.
                    if (loDS.Tables[0].Rows[0]["BETA_VALUE"].ToString().Length == 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                             CClass7BizMessage.VALIDATE_BETA_BETA_MISSING).ToString(), "",
                                            -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                        liValidate = 0;
                    }
                    else
                    {
                        decimal.TryParse(loDS.Tables[0].Rows[0]["BETA_VALUE"].ToString(), out ldBeta);
                        if (ldBeta < 1 || ldBeta > 99)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                                 CClass7BizMessage.VALIDATE_BETA_BETA_INVALID).ToString(), "",
                                                -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                            liValidate = 0;
                        }
                    }
                    #endregion
                    #region "Validate Interval"
                    if (loDS.Tables[0].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString().Length == 0) //beta interval type
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                             CClass7BizMessage.VALIDATE_BETA_DISTRIBUTION_TYPE_MISSING).ToString(), "",
                                            -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                        liValidate = 0;
                    }
                    else
                    {
                        // Only Proportion and Dollar pass; an unparsable value becomes 0 and is
                        // compared against those two like any other number.
                        Int32.TryParse(loDS.Tables[0].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), out liBetaType);
                        if (liBetaType != (int)Wrench_Shared.CEnumerator.InputBetaType.Proportion &&
                            liBetaType != (int)Wrench_Shared.CEnumerator.InputBetaType.Dollar)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                                 CClass7BizMessage.VALIDATE_BETA_DISTRIBUTION_TYPE_INVALID).ToString(), "",
                                                -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                            liValidate = 0;
                        }
                    }
                    // liBetaType is still 0 here when the type column was empty, and this test
                    // compares that value like any other, so it can add its message alongside the
                    // missing-type one.
                    if (liProgressType == (int)Wrench_Shared.CEnumerator.WorkBreakdownStructureProgressType.ETC && liBetaType != (int)Wrench_Shared.CEnumerator.InputBetaType.Dollar)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                             CClass7BizMessage.VALIDATE_BETA_DISTRIBUTION_TYPE_ETC).ToString(), "",
                                            -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                        liValidate = 0;
                    }

                    // When the interval column is empty, everything that depends on it is skipped,
                    // including the distribution date range, week and month-end checks.
                    if (loDS.Tables[0].Rows[0]["BETA_INTERVAL"].ToString().Length == 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                             CClass7BizMessage.VALIDATE_BETA_INTERVAL_MISSING).ToString(), "",
                                            -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                        liValidate = 0;
                    }
                    else
                    {
                        // Only Weekday and Business pass; an invalid value is reported, but the
                        // date, week and month-end checks below still run.
                        Int32.TryParse(loDS.Tables[0].Rows[0]["BETA_INTERVAL"].ToString(), out liBetaInterval);
                        if (liBetaInterval != (int)Wrench_Shared.CEnumerator.BetaInterval.Weekday &&
                            liBetaInterval != (int)Wrench_Shared.CEnumerator.BetaInterval.Business)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                                 CClass7BizMessage.VALIDATE_BETA_INTERVAL_INVALID).ToString(), "",
                                                -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                            liValidate = 0;
                        }

                        // A distribution date is checked only when the column holds non-blank
                        // text; otherwise ldtDate stays MinValue, which the Business interval
                        // check reads as no date.
                        if (loDS.Tables[0].Rows[0]["DISTRIBUTION_DATE"] != System.DBNull.Value && loDS.Tables[0].Rows[0]["DISTRIBUTION_DATE"].ToString().Trim().Length > 0)
                        {
                            // Text that does not parse leaves ldtDate at MinValue, which falls
                            // below any real start date, so the range test below rejects it.
                            System.DateTime.TryParse(loDS.Tables[0].Rows[0]["DISTRIBUTION_DATE"].ToString(), out ldtDate);
                            // iDistribution 0 validates against the plan window; any other value
                            // uses the forecast window.
                            if (iDistribution == 0)
                            {
                                System.DateTime.TryParse(loDS.Tables[0].Rows[0]["PLAN_START_DATE"].ToString(), out ldtPlanStartDate);
                                System.DateTime.TryParse(loDS.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString(), out ldtPlanFinishDate);
                                // Both ends are inclusive. A date outside the window returns
                                // Failed at once, skipping the remaining checks and their
                                // messages.
                                if (ldtDate < ldtPlanStartDate || ldtDate > ldtPlanFinishDate)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS10BIZ_USERSTORYLOGIC,
                                                 CClass10BizMessage.VALIDATE_UDF_PLAN_DATE_RANGE).ToString(), "",
                                                -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                                    return leReturn;
                                }
                            }
                            else
                            {
                                System.DateTime.TryParse(loDS.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out ldtFinishForecast);

                                System.DateTime.TryParse(loDS.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString(), out ldtStartForecast);
                                // ACT_FINISH_DATE is read from the task row, but only when table 3
                                // has at least one row; otherwise ldtFinishActual stays MinValue.
                                if (loDS.Tables.Count > 3 && loDS.Tables[3].Rows.Count > 0)
                                {
                                    System.DateTime.TryParse(loDS.Tables[0].Rows[0]["ACT_FINISH_DATE"].ToString(), out ldtFinishActual);
                                }
                                // The lower bound is the actual finish when one was read, else the
                                // forecast start, and the upper bound is the forecast finish. With
                                // forecast start on day 1, actual finish on day 10 and forecast
                                // finish on day 30, a distribution date on day 5 is rejected,
                                // while day 10 through day 30 pass.
                                if (ldtDate < ((ldtFinishActual != System.DateTime.MinValue)? ldtFinishActual : ldtStartForecast )|| ldtDate > ldtFinishForecast)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                                CClass7BizMessage.VALIDATE_UDF_FORECAST_DATE_RANGE).ToString(), "",
                                                -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                                    return leReturn;
                                }
                            }
                        }

                        // MONTH_END and WEEK are parsed only when not DBNull, so a null keeps -1
                        // and fails the range and equality tests below.
                        if (loDS.Tables[0].Rows[0]["MONTH_END"] != System.DBNull.Value)
                        {
                            Int32.TryParse(loDS.Tables[0].Rows[0]["MONTH_END"].ToString(), out liMonthEnd);
                        }

                        if (loDS.Tables[0].Rows[0]["WEEK"] != System.DBNull.Value)
                        {
                            Int32.TryParse(loDS.Tables[0].Rows[0]["WEEK"].ToString(), out liWeek);
                        }

                        // Weekday requires WEEK between 0 and 6 with no alternative.
                        if (liBetaInterval == (int)Wrench_Shared.CEnumerator.BetaInterval.Weekday)
                        {
                            if (liWeek < 0 || liWeek > 6)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS10BIZ_USERSTORYLOGIC,
                                                 CClass10BizMessage.VALIDATE_UDF_WEEK_REQUIRED).ToString(), "",
                                                -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                                liValidate = 0;
                            }
                        }
                        else if (liBetaInterval == (int)Wrench_Shared.CEnumerator.BetaInterval.Business)
                        {
                            // Business accepts a week in 0 to 6, or failing that MONTH_END equal
                            // to 1 or a distribution date that was read. For example, WEEK null,
                            // MONTH_END 0 and no distribution date gives the week-or-month error,
                            // while the same values with MONTH_END 1 pass.
                            if (liWeek < 0 || liWeek > 6)
                            {
                                if (liMonthEnd != 1 && ldtDate == System.DateTime.MinValue)
                                {
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS10BIZ_USERSTORYLOGIC,
                                                CClass10BizMessage.VALIDATE_UDF_WEEK_MONTH_REQUIRED).ToString(), "",
                                                -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                                    liValidate = 0;
                                }
                            }
                        }
                    }
                    #endregion
                    #region "Task is Summary"            
                    Int32.TryParse(loDS.Tables[0].Rows[0]["PLANNING_MODE"].ToString(), out liPlanningMode);
                    Int32.TryParse(loDS.Tables[0].Rows[0]["IS_SUMMARY"].ToString(), out liIsSummary);
                    // Only a summary task in automatic planning mode is rejected; unparsable
                    // values become 0 and are compared as such.
                    if (liIsSummary == (int)Wrench_Shared.CEnumerator.YESNO.YES && liPlanningMode == (int)Wrench_Shared.CEnumerator.WorkBreakdownStructurePlanMode.AutomaticMode)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                             CClass7BizMessage.VALIDATE_BETA_SUMMARY).ToString(), "",
                                            -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                        liValidate = 0;

                    }
                    #endregion
                    #region "Quantity Actual"
                    // Runs only for quantity tasks that have a row in table 2. An actual of 0
                    // never fails; otherwise reaching or passing the budget does, so with a budget
                    // of 50, an actual of 50 or 60 is rejected and 49 passes.
                    if (liProgressType == (int)Wrench_Shared.CEnumerator.WorkBreakdownStructureProgressType.Quantity &&
                        loDS.Tables.Count > 2 && loDS.Tables[2].Rows.Count > 0)
                    {
                        decimal.TryParse(loDS.Tables[2].Rows[0]["ACTUAL_VALUE"].ToString(), out ldQuantityActual);
                        if (ldQuantityActual > 0 && ldQuantityActual >= ldQuantityBudgeted)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                             CClass7BizMessage.VALIDATE_BETA_QTY_ACTUAL).ToString(), "",
                                            -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                            liValidate = 0;
                        }
                    }
                    #endregion
                    #region "Validate Distribution"
                    // The plan or forecast distribution check runs even when earlier checks
                    // already failed, so its messages are added to theirs; if it returns anything
                    // but Success, the call ends with Failed. Any iDistribution other than 0 or 1
                    // skips both.
                    if (iDistribution == 0)
                    {
                        if (ValidatePlanDistribution(iTaskId) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                        {
                            leReturn = Wrench_Shared.CEnumerator.ReturnCode.Failed; // already set but whatever... I only code in important bits
                            return leReturn;

                        }
                    }
                    else if (iDistribution == 1)
                    {
                        if (ValidateForecastDistribution(iTaskId) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                        {
                            leReturn = Wrench_Shared.CEnumerator.ReturnCode.Failed; // already set but whatever... I only code in important bits
                            return leReturn;
                        }
                    }
                    #endregion
                }
                else
                {
                    // No task row, or no result at all, is reported with the same missing-id
                    // message used for a non-positive id.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC,
                                                                                   CClass7BizMessage.MISSING_TASK_ID).ToString(), "",
                                        -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
                    liValidate = 0;
                }
                #endregion

                // Success needs liValidate still at 1, meaning no collecting check cleared it and
                // no early return was taken.
                if (liValidate == 1)
                {
                    leReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (System.Exception e)
            {
                // Any exception, for example from the query or from a column missing in a returned
                // table, becomes a GENERAL_BIZ_EXCEPTION message carrying its text, and leReturn
                // stays Failed.
                loErrorParams = new System.Collections.Generic.List<string>();
                loErrorParams.Add(e.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CLASS7BIZ_USERSTORYLOGIC, CClass7BizMessage.GENERAL_BIZ_EXCEPTION, 
                    loErrorParams).ToString(), "", -1, -1, "", (int)Wrench_Shared.CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try, so the End
                // diagnosis always pairs with the start call.
                loDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                loDiag = null;
                loDB = null;
                loDS = null;
                loSqlParams = null;
                loCustomParams = null;
                loErrorParams = null;
            }

            // Reached after normal completion or a caught exception; early returns inside the try
            // leave before this line but still run the finally block.
            return leReturn;
        }

        #endregion
    }
}
