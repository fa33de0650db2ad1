/*
 * Recalculates rule-driven finish dates for tasks and records a per-rule outcome for each task.
 * ProcessRuleDateCriteria loads either every task of a rule set or one task, then loads that
 * task's date-criteria rules, falling back to the rule set's date rules when the task has none.
 * For each rule it resolves a reference date, either from the task itself or from another rule,
 * and asks a calendar query for a date offset from it. It writes the result into the shared
 * INPUT_RULE_UPDATE table, compares it with an optional constraint date, and hands each task's
 * batch to ManageTask. Every failure or warning is appended to the caller's PROCESS_DETAILS table.
 * GetTaskRuleDateCriteriaDetails returns one task's rule criteria under a fixed table name.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Resource;

namespace PelvaNix
{
    #region CWorkBreakdownStructure

    /// <summary>
    /// Defines the <see cref="CWorkBreakdownStructure" />
    /// </summary>
    public partial class CWorkBreakdownStructure
    {
        #region Attributes


        #endregion

        #region Methods
    

        /// <summary>
        /// The ProcessRuleDateCriteria
        /// </summary>
        /// <param name="inputRuleSetID">The inputRuleSetID<see cref="int"/></param>
        /// <param name="oDsInput">The oDsInput<see cref="DataSet"/></param>
        /// <param name="inputTaskID">The inputTaskID<see cref="int"/></param>
        /// <returns>The <see cref="CEnumerator.ReturnCode"/></returns>
        public CEnumerator.ReturnCode ProcessRuleDateCriteria(int inputRuleSetID, ref DataSet oDsInput, int inputTaskID = 0)
        {
            // Every rule row, success or failure, leaves a trace in oDsInput's PROCESS_DETAILS
            // table. The returned code sums up all tasks together, because bAddRow and
            // bCheckConstraintDays are never reset between tasks. Exceptions are not rethrown:
            // they are logged to moBaton.Messages and the method returns Fail.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility moUtility = null;
            CDBManager mODBM = null;
            List<string> lstParameters = null;
            CTools moTools = new CTools(ref moBaton);
            // Fail is the default, so a throw anywhere inside the try returns Fail, because every
            // later assignment of enmReturnCode comes after the last possible throw point.
            CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.Fail;
            DataSet oDsMain = null;
            DataSet OdsChild = null;
            DataSet oDsSchemaUpdateTask = null;
            DataSet oDsCalendar = null;
            DataSet oDsRef = null;
            DataSet oDsRefConstraint = null;
            DataTable oDTProcessDetails = null;
            DataRow orRuleUpdate = null;
            DataRow orNewRuleRow = null;
            DataRow[] oDrChild;
            DataRow[] oDrRef;
            List<string> lstMsgParams;
            int iRuleSetID = 0;
            int iMainTaskid = 0;
            int iCalendar = 0;
            int iRuleID = 0;
            int iRefTaskId = 0;
            int iRefConstraintTaskId = 0;
            int iDurationDays = 0;
            int iCount = 0;
            decimal dWorkingHourDays = 0;
            decimal dDaysExtended = 0;
            string sRefRuleColumnName = string.Empty;
            string sWorkingDate = string.Empty;
            string sConstraintRefRuleColumnName = string.Empty;
            string sRefconstraintPlanFinishDate = string.Empty;
            string sRuleDescription = string.Empty;
            string sConstraintRuleDescription = string.Empty;
            string sSuccessMessage = string.Empty;
            string sConstraintMessage = string.Empty;
            string sRefRuleColumnText = string.Empty;
            string sRefConstraintColumnText = string.Empty;
            string sOperParam;
            string sConsOperParam;
            string sEndDate = string.Empty;
            string sOperParamExtended = string.Empty;
            // bAddRow turns false on any rule or task failure, and bCheckConstraintDays turns true
            // on any constraint warning. Both persist across all tasks and decide the final return
            // code.
            bool bAddRow = true;
            bool bCheckConstraintDays = false;
            bool bOneRule = false;
            // These flags are reset after each rule.
            bool bPlanFlag = false;
            // bForCastFlag is set when IS_PLANNED_AS_FORECAST is "2". bConsForCastFlag marks that
            // the constraint date was found in this task's INPUT_RULE_UPDATE rows, so the database
            // lookup is skipped.
            bool bForCastFlag = false;
            bool bConsForCastFlag = false;
            // This flag marks that the reference date was taken from an earlier rule's row in
            // INPUT_RULE_UPDATE rather than from the database.
            bool bFinishRuleDate = false;

            try
            {
                // This starts performance tracking, which the finally block ends on every exit
                // path, including the early Success returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TrackPerformance);
                  
                // PROCESS_DETAILS is added only when it is absent, so rows already in the caller's
                // dataset from an earlier call are kept and new rows are appended to them.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    oDTProcessDetails = new DataTable();
                    oDTProcessDetails.TableName = "PROCESS_DETAILS";
                    oDTProcessDetails = moTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(oDTProcessDetails);
                }

                mODBM = new CDBManager(ref moBaton);

                // Task id 0 means "all tasks of the rule set". A positive id processes that task
                // only. The two ifs are exclusive, so only one query runs.
                if (inputTaskID == 0)
                {
                    oDsMain = new DataSet();
                    lstParameters = new List<string>();
                    lstParameters.Add(inputRuleSetID.ToString());

                    //Note: Calling a method in the factory to get sql
                    oDsMain = mODBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Task, (int)CEnumerator.Resources_Task.GetRuleDetails, lstParameters));

                    // Finding no tasks is not an error: the method returns Success at once, and
                    // the finally block still runs.
                    if (oDsMain == null || oDsMain.Tables.Count == 0 || oDsMain.Tables[0].Rows.Count == 0)
                    {
                        enmReturnCode = CEnumerator.ReturnCode.Success;
                        return enmReturnCode;
                    }
                }

                // For a single task, the returned row must also carry TASK_ID, RULE_SET_ID and
                // TASK_NAME, because the main loop reads those columns from whichever query filled
                // oDsMain.
                if (inputTaskID > 0)
                {
                    oDsMain = new DataSet();
                    lstParameters = new List<string>();
                    lstParameters.Add(inputTaskID.ToString());

                    //Note: Calling a method in the factory to get sql
                    oDsMain = mODBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Task, (int)CEnumerator.Resources_Task.GetTaskDetails, lstParameters));

                    if (oDsMain == null || oDsMain.Tables.Count == 0 || oDsMain.Tables[0].Rows.Count == 0)
                    {
                        enmReturnCode = CEnumerator.ReturnCode.Success;
                        return enmReturnCode;
                    }
                }

                OdsChild = new DataSet();
                // One update dataset is reused for every task. Its INPUT_MAIN and
                // INPUT_RULE_UPDATE tables are cleared at the start of each task.
                oDsSchemaUpdateTask = GetSchemaUpdateTask();

                // ManageTask receives SKIP_TASK_RULE_CUSTOM_PROPERTY = 1 in each INPUT_MAIN row.
                // The column is added here only if the schema lacks it.
                if (oDsSchemaUpdateTask.Tables["INPUT_MAIN"].Columns.Contains("SKIP_TASK_RULE_CUSTOM_PROPERTY") == false)
                {
                    oDsSchemaUpdateTask.Tables["INPUT_MAIN"].Columns.Add("SKIP_TASK_RULE_CUSTOM_PROPERTY", typeof(int));
                }

                for (int iMainRow = 0; iMainRow < oDsMain.Tables[0].Rows.Count; iMainRow++)
                {
                    // TryParse writes 0 when the text is not a number, so a blank TASK_ID makes
                    // the queries below run for task 0.
                    Int32.TryParse(oDsMain.Tables[0].Rows[iMainRow]["TASK_ID"].ToString(), out iMainTaskid);
                    Int32.TryParse(oDsMain.Tables[0].Rows[iMainRow]["RULE_SET_ID"].ToString(), out iRuleSetID);

                    // TASK_NAME becomes the object label on every PROCESS_DETAILS row written for
                    // this task.
                    sRefRuleColumnText = oDsMain.Tables[0].Rows[iMainRow]["TASK_NAME"].ToString();

                    lstParameters = new List<string>();
                    lstParameters.Add(iMainTaskid.ToString());

                    //Note: Calling a method in the factory to get sql
                    OdsChild = mODBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Task, (int)CEnumerator.Resources_Task.GetRuleDateCriteria, lstParameters));

                    // When the task has no rules of its own, the code falls back to the date rules
                    // of the rule set given by the caller's inputRuleSetID, not the row's
                    // RULE_SET_ID. If that also yields nothing, the task is skipped with no detail
                    // row written.
                    if (OdsChild == null || OdsChild.Tables.Count == 0 || OdsChild.Tables[0].Rows.Count == 0)
                    {
                        lstParameters = new List<string>();
                        lstParameters.Add(inputRuleSetID.ToString());

                        //Note: Calling a method in the factory to get sql
                        OdsChild = mODBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DateRule, (int)CEnumerator.Resources_DateRule.GetDateRuleDetails, lstParameters));

                        if (OdsChild == null || OdsChild.Tables.Count == 0 || OdsChild.Tables[0].Rows.Count == 0)
                        {
                            continue;
                        }
                    }

                    // Clearing per task means ManageTask sees only this task's rows. It also means
                    // a rule can look up finish dates only from rules processed earlier for the
                    // same task. The order of rows in OdsChild therefore matters: a referenced
                    // rule must come first.
                    oDsSchemaUpdateTask.Tables["INPUT_MAIN"].Rows.Clear();
                    oDsSchemaUpdateTask.Tables["INPUT_RULE_UPDATE"].Rows.Clear();

                     // A new CUtility is created for each task. It is used only for the time-zone
                     // conversion of the computed end date.
                     moUtility = new CUtility(ref moBaton);

                    // Each row is one date rule. Its outcome is either a failure row in
                    // PROCESS_DETAILS or a new INPUT_RULE_UPDATE row, possibly followed by a
                    // constraint warning.
                    for (int iInnerRow = 0; iInnerRow < OdsChild.Tables[0].Rows.Count; iInnerRow++)
                    {                        
                        // A blank HOURS_DAY parses to 0, which makes dDaysExtended 0. The rule
                        // then behaves like a zero-duration rule and anchors on the reference date
                        // itself.
                        Int32.TryParse(OdsChild.Tables[0].Rows[iInnerRow]["CALENDAR_ID"].ToString(), out iCalendar);
                        Decimal.TryParse(OdsChild.Tables[0].Rows[iInnerRow]["HOURS_DAY"].ToString(), out dWorkingHourDays);
                        Int32.TryParse(OdsChild.Tables[0].Rows[iInnerRow]["RULE_ID"].ToString(), out iRuleID);
                        sRuleDescription = OdsChild.Tables[0].Rows[iInnerRow]["RULE_DESCRIPTION"].ToString();
                        sConstraintRuleDescription = OdsChild.Tables[0].Rows[iInnerRow]["CONSTRAINT_RULE_DESCRIPTION"].ToString();

                        // "1" sets bPlanFlag and "2" sets bForCastFlag. Any other value, blank
                        // included, leaves both false, which later means only PLAN_FINISH_DATE is
                        // written.
                        if ((OdsChild.Tables[0].Rows[iInnerRow]["IS_PLANNED_AS_FORECAST"].ToString().Length > 0) && (OdsChild.Tables[0].Rows[iInnerRow]["IS_PLANNED_AS_FORECAST"].ToString().Equals("1")))
                        {
                            bPlanFlag = true;
                        }
                        else if ((OdsChild.Tables[0].Rows[iInnerRow]["IS_PLANNED_AS_FORECAST"].ToString().Length > 0) && (OdsChild.Tables[0].Rows[iInnerRow]["IS_PLANNED_AS_FORECAST"].ToString().Equals("2")))
                        {
                            bForCastFlag = true;
                        }

                        // This maps the numeric reference type to the date column to read.
                        // Convert.ToInt32 throws on non-numeric text, ending the whole run in the
                        // catch. A value matching none of the four leaves sRefRuleColumnName
                        // unchanged.
                        if (OdsChild.Tables[0].Rows[iInnerRow]["REF_CRITERIA_DATE_TYPE"].ToString().Length > 0)
                        {
                            if (System.Convert.ToInt32(OdsChild.Tables[0].Rows[iInnerRow]["REF_CRITERIA_DATE_TYPE"].ToString()).Equals((int)CEnumerator.RefCriteriaDateType.PlanStart))
                            {
                                sRefRuleColumnName = "PLAN_START_DATE";
                            }
                            else if (System.Convert.ToInt32(OdsChild.Tables[0].Rows[iInnerRow]["REF_CRITERIA_DATE_TYPE"].ToString()).Equals((int)CEnumerator.RefCriteriaDateType.PlanFinish))
                            {
                                sRefRuleColumnName = "PLAN_FINISH_DATE";
                            }
                            else if (System.Convert.ToInt32(OdsChild.Tables[0].Rows[iInnerRow]["REF_CRITERIA_DATE_TYPE"].ToString()).Equals((int)CEnumerator.RefCriteriaDateType.ForecastStart))
                            {
                                sRefRuleColumnName = "FORECAST_START_DATE";
                            }
                            else if (System.Convert.ToInt32(OdsChild.Tables[0].Rows[iInnerRow]["REF_CRITERIA_DATE_TYPE"].ToString()).Equals((int)CEnumerator.RefCriteriaDateType.ForecastFinish))
                            {
                                sRefRuleColumnName = "FORECAST_FINISH_DATE";
                            }
                        }

                        // This works the same way for the constraint date. It also fetches a
                        // localized label for the chosen column, which is used only in constraint
                        // warning text.
                        if (OdsChild.Tables[0].Rows[iInnerRow]["CONSTRAINT_REF_DATE_TYPE"].ToString().Length > 0)
                        {
                            if (Convert.ToInt32(OdsChild.Tables[0].Rows[iInnerRow]["CONSTRAINT_REF_DATE_TYPE"].ToString()).Equals((int)CEnumerator.RefCriteriaDateType.PlanStart))
                            {
                                sConstraintRefRuleColumnName = "PLAN_START_DATE";
                                sRefConstraintColumnText = CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)CEnumerator.Messages_Task.PlanStartDate, null).ToString();
                            }
                            else if (Convert.ToInt32(OdsChild.Tables[0].Rows[iInnerRow]["CONSTRAINT_REF_DATE_TYPE"].ToString()).Equals((int)CEnumerator.RefCriteriaDateType.PlanFinish))
                            {
                                sConstraintRefRuleColumnName = "PLAN_FINISH_DATE";
                                sRefConstraintColumnText = CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)CEnumerator.Messages_Task.PlanFinishDate, null).ToString();
                            }
                            else if (Convert.ToInt32(OdsChild.Tables[0].Rows[iInnerRow]["CONSTRAINT_REF_DATE_TYPE"].ToString()).Equals((int)CEnumerator.RefCriteriaDateType.ForecastStart))
                            {
                                sConstraintRefRuleColumnName = "FORECAST_START_DATE";
                                sRefConstraintColumnText = CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)CEnumerator.Messages_Task.ForecastStartDate, null).ToString();
                            }
                            else if (Convert.ToInt32(OdsChild.Tables[0].Rows[iInnerRow]["CONSTRAINT_REF_DATE_TYPE"].ToString()).Equals((int)CEnumerator.RefCriteriaDateType.ForecastFinish))
                            {
                                sConstraintRefRuleColumnName = "FORECAST_FINISH_DATE";
                                sRefConstraintColumnText = CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)CEnumerator.Messages_Task.ForecastFinishDate, null).ToString();
                            }
                        }

                        // CRITERIA_OPERATOR picks the search direction below: "+" searches forward
                        // and "-" searches backward. CONSTRAINT_OPERATOR picks the comparison made
                        // against the constraint date.
                        sOperParam = OdsChild.Tables[0].Rows[iInnerRow]["CRITERIA_OPERATOR"].ToString();
                        Int32.TryParse(OdsChild.Tables[0].Rows[iInnerRow]["DURATION"].ToString(), out iDurationDays);
                        sConsOperParam = OdsChild.Tables[0].Rows[iInnerRow]["CONSTRAINT_OPERATOR"].ToString();
                        // The duration is scaled by the calendar's hours per day and passed as-is
                        // to the calendar query. Example: DURATION 3 and HOURS_DAY 8 give 24.
                        // DURATION 2 and HOURS_DAY 7.5 give 15.0. The decimal type keeps
                        // fractional hours.
                        dDaysExtended =(decimal)iDurationDays * dWorkingHourDays;

                        // With no REF_TYPE, no reference date is looked up, sWorkingDate stays
                        // empty, and the rule is reported as failed below.
                        if (OdsChild.Tables[0].Rows[iInnerRow]["REF_TYPE"].ToString().Length > 0)
                        {
                            oDsRef = new DataSet();

                            // A Task reference reads the chosen date column from the task's own
                            // plan and forecast dates. The SQL is passed through
                            // CSQLManager.FilterFields together with that column name.
                            if (Convert.ToInt32(OdsChild.Tables[0].Rows[iInnerRow]["REF_TYPE"].ToString()).Equals((int)CEnumerator.RefType.Task))
                            {
                                lstParameters = new List<string>();
                                lstParameters.Add(iMainTaskid.ToString());

                                //Note: Calling a method in the factory to get sql
                                oDsRef = mODBM.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Task, (int)CEnumerator.Resources_Task.GetPlanAndForecastDates, lstParameters), sRefRuleColumnName.ToString()));
                            }
                            else if (Convert.ToInt32(OdsChild.Tables[0].Rows[iInnerRow]["REF_TYPE"].ToString()).Equals((int)CEnumerator.RefType.Rule))
                            {
                                // A Rule reference names another rule by REF_ID. That rule's date
                                // is read either from this task's in-memory update rows or from
                                // the database.
                                int.TryParse(OdsChild.Tables[0].Rows[iInnerRow]["REF_ID"].ToString(), out iRefTaskId);

                                if (sRefRuleColumnName.Length > 0)
                                {
                                    // Only finish columns are looked up in memory, because
                                    // INPUT_RULE_UPDATE rows receive only PLAN_FINISH_DATE and
                                    // FORECAST_FINISH_DATE values.
                                    if (sRefRuleColumnName.Equals("PLAN_FINISH_DATE") || sRefRuleColumnName.Equals("FORECAST_FINISH_DATE"))
                                    {
                                        //Note: Find it out the rule is updated in previous row as those info not available in database
                                        if ((oDsSchemaUpdateTask != null) && (oDsSchemaUpdateTask.Tables.Count > 0) && (oDsSchemaUpdateTask.Tables.Contains("INPUT_RULE_UPDATE")) && (oDsSchemaUpdateTask.Tables["INPUT_RULE_UPDATE"].Rows.Count > 0))
                                        {
                                            // This takes the first row whose RULE_ID equals
                                            // REF_ID, so an earlier rule's freshly computed date
                                            // wins over the stored one.
                                            oDrRef = oDsSchemaUpdateTask.Tables["INPUT_RULE_UPDATE"].Select("RULE_ID=" + iRefTaskId);

                                            if ((oDrRef != null) && (oDrRef.Length > 0))
                                            {
                                                sWorkingDate = oDrRef[0][sRefRuleColumnName].ToString();

                                                if (sWorkingDate.Length > 0)
                                                {
                                                    bFinishRuleDate = true;
                                                }
                                            }
                                        }
                                    }
                                }

                                // The database is used when the referenced rule has no in-memory
                                // row yet, or when its row has no value in the chosen column.
                                if (!bFinishRuleDate)
                                {
                                    lstParameters = new List<string>();
                                    lstParameters.Add(iMainTaskid.ToString());
                                    lstParameters.Add(iRefTaskId.ToString());

                                    //Note: Calling a method in the factory to get sql
                                    oDsRef = mODBM.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Task, (int)CEnumerator.Resources_Task.GetPlanAndForecastDatesOnRule, lstParameters), sRefRuleColumnName.ToString()));
                                }
                            }

                            // When the date came from memory, this block is skipped so
                            // sWorkingDate is kept. An unknown REF_TYPE leaves oDsRef as a fresh
                            // DataSet with no tables, so no date is taken.
                            if ((!bFinishRuleDate) && (oDsRef != null) && (oDsRef.Tables.Count > 0) && (oDsRef.Tables[0].Rows.Count > 0) && (oDsRef.Tables[0].Rows[0][sRefRuleColumnName].ToString().Length > 0))
                            {
                                sWorkingDate = oDsRef.Tables[0].Rows[0][sRefRuleColumnName].ToString();                                
                            }
                        }

                        // Constraint lookup follows the same Task or Rule pattern, filling
                        // sRefconstraintPlanFinishDate instead of sWorkingDate.
                        if (OdsChild.Tables[0].Rows[iInnerRow]["CONSTRAINT_REF_TYPE"].ToString().Length > 0)
                        {
                            if (Convert.ToInt32(OdsChild.Tables[0].Rows[iInnerRow]["CONSTRAINT_REF_TYPE"].ToString()).Equals((int)CEnumerator.RefType.Task))
                            {
                                lstParameters = new List<string>();
                                lstParameters.Add(iMainTaskid.ToString());

                                //Note: Calling a method in the factory to get sql
                                oDsRefConstraint = mODBM.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Task, (int)CEnumerator.Resources_Task.GetPlanAndForecastDates, lstParameters), sConstraintRefRuleColumnName.ToString()));
                            }
                            else if (Convert.ToInt32(OdsChild.Tables[0].Rows[iInnerRow]["CONSTRAINT_REF_TYPE"].ToString()).Equals((int)CEnumerator.RefType.Rule))
                            {
                                // CONSTRAINT_REF_ID names the rule whose date bounds this rule's
                                // result.
                                int.TryParse(OdsChild.Tables[0].Rows[iInnerRow]["CONSTRAINT_REF_ID"].ToString(), out iRefConstraintTaskId);

                                if (sConstraintRefRuleColumnName.Length > 0)
                                {
                                    // As with the reference date, only finish-date constraints can
                                    // be satisfied from the current task's INPUT_RULE_UPDATE rows.
                                    if (sConstraintRefRuleColumnName.Equals("PLAN_FINISH_DATE") || sConstraintRefRuleColumnName.Equals("FORECAST_FINISH_DATE"))
                                    {
                                        //Note: Find it out the rule is updated in previous row as those info not available in database
                                        if ((oDsSchemaUpdateTask != null) && (oDsSchemaUpdateTask.Tables.Count > 0) && (oDsSchemaUpdateTask.Tables.Contains("INPUT_RULE_UPDATE")) && (oDsSchemaUpdateTask.Tables["INPUT_RULE_UPDATE"].Rows.Count > 0))
                                        {
                                            oDrRef = oDsSchemaUpdateTask.Tables["INPUT_RULE_UPDATE"].Select("RULE_ID=" + iRefConstraintTaskId);

                                            if ((oDrRef != null) && (oDrRef.Length > 0))
                                            {
                                                sRefconstraintPlanFinishDate = oDrRef[0][sConstraintRefRuleColumnName].ToString();

                                                if (sRefconstraintPlanFinishDate.Length > 0)
                                                {
                                                    bConsForCastFlag = true;
                                                }
                                            }
                                        }
                                    }
                                }

                                // The database is queried only if no non-empty in-memory
                                // constraint date was found.
                                if (!bConsForCastFlag)
                                {
                                    lstParameters = new List<string>();
                                    lstParameters.Add(iMainTaskid.ToString());
                                    lstParameters.Add(iRefConstraintTaskId.ToString());

                                    //Note: Calling a method in the factory to get sql
                                    oDsRefConstraint = mODBM.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Task, (int)CEnumerator.Resources_Task.GetPlanAndForecastDatesOnRule, lstParameters), sConstraintRefRuleColumnName.ToString()));
                                }                               
                            }

                            // An empty result leaves the constraint date blank, which later turns
                            // the constraint check off for this rule.
                            if ((!bConsForCastFlag) && (oDsRefConstraint != null) && (oDsRefConstraint.Tables.Count > 0) && (oDsRefConstraint.Tables[0].Rows.Count > 0) && (oDsRefConstraint.Tables[0].Rows[0][sConstraintRefRuleColumnName].ToString().Length > 0))
                            {
                                sRefconstraintPlanFinishDate = oDsRefConstraint.Tables[0].Rows[0][sConstraintRefRuleColumnName].ToString();
                            }
                        }

                        // Without a reference date the rule is reported as failed, and its flags
                        // and constraint date are reset for the next rule of the same task.
                        if (sWorkingDate.Length == 0)
                        {
                            // The failure message names the rule, and the detail text is the
                            // InvalidReference message. Setting bAddRow to false makes the final
                            // result Fail, but later rules and tasks are still processed.
                            lstMsgParams = new List<string>();
                            lstMsgParams.Add(sRuleDescription);

                            sSuccessMessage = CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)Messages_Task.DateCriteriaFailed, lstMsgParams).ToString();
                            moTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iMainTaskid, sSuccessMessage, CEnumerator.Objects.Task, iRuleID, sRefRuleColumnText, CEnumerator.ReturnCode.Fail, CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)Messages_Task.InvalidReference, null), -1, CEnumerator.ErrorType.Fail);
                            bAddRow = false;
                            sRefconstraintPlanFinishDate = String.Empty;
                            bConsForCastFlag = false;
                            bPlanFlag = false;
                            bForCastFlag = false;
                        }
                        else
                        {
                            // The nine positional parameters must stay in this order to match the
                            // GetCalendarDateAndEndDate template. "+" uses "<=", ">=" and ASC,
                            // searching forward from the start day. "-" mirrors this with ">=",
                            // "<=" and DESC.
                            if (sOperParam.Equals("+"))
                            {
                                lstParameters = new List<string>();
                                lstParameters.Add("<=");
                                lstParameters.Add(">=");

                                // With zero extension the search starts on the reference day
                                // itself. Otherwise it starts on the next day. Example: 24 hours
                                // from reference day D starts the forward search at D+1.
                                if (dDaysExtended == Convert.ToDecimal(0.00))
                                {
                                    // Convert.ToDateTime parses the stored date text with the
                                    // current culture. The date is then sent as yyyy/MM/dd using
                                    // the invariant culture.
                                    lstParameters.Add(Convert.ToDateTime(sWorkingDate).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                                }
                                else
                                {
                                    lstParameters.Add(Convert.ToDateTime(sWorkingDate).AddDays(1).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                                }

                                // The calendar id and the scaled duration follow the first start
                                // date in the parameter list.
                                lstParameters.Add(iCalendar.ToString());
                                lstParameters.Add(dDaysExtended.ToString());
                                lstParameters.Add(">=");

                                if (dDaysExtended == Convert.ToDecimal(0.00))
                                {
                                    lstParameters.Add(Convert.ToDateTime(sWorkingDate).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                                }
                                else
                                {
                                    lstParameters.Add(Convert.ToDateTime(sWorkingDate).AddDays(1).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                                }

                                // The sort direction selects which matching calendar day comes
                                // first, and the code reads only row 0.
                                lstParameters.Add("ASC");
                                lstParameters.Add(">=");
                            }
                            else if (sOperParam.Equals("-"))
                            {
                                lstParameters = new List<string>();
                                lstParameters.Add(">=");
                                lstParameters.Add("<=");

                                if (dDaysExtended == Convert.ToDecimal(0.00))
                                {
                                    lstParameters.Add(Convert.ToDateTime(sWorkingDate).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                                }
                                else
                                {
                                    // The backward search starts the day before the reference date
                                    // when the extension is non-zero. Example: 16 hours back from
                                    // day D starts at D-1.
                                    lstParameters.Add(Convert.ToDateTime(sWorkingDate).AddDays(-1).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                                }

                                lstParameters.Add(iCalendar.ToString());
                                lstParameters.Add(dDaysExtended.ToString());
                                lstParameters.Add("<=");

                                if (dDaysExtended == Convert.ToDecimal(0.00))
                                {
                                    lstParameters.Add(Convert.ToDateTime(sWorkingDate).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                                }
                                else
                                {
                                    lstParameters.Add(Convert.ToDateTime(sWorkingDate).AddDays(-1).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                                }
                                lstParameters.Add("DESC");
                                lstParameters.Add(">=");
                            }

                            // Any other operator leaves lstParameters as last built, and
                            // oDsCalendar keeps its previous value if no new query runs.
                            if (lstParameters.Count > 0)
                            {
                                oDsCalendar = mODBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Calendar, (int)CEnumerator.Resources_Calender.GetCalendarDateAndEndDate, lstParameters));
                            }

                            // A missing calendar row, or one with an empty CALENDAR_DATE, fails
                            // the rule with the UnabletoGetRefeerenceDate detail. The per-rule
                            // state is cleared so the next rule starts empty.
                            if (oDsCalendar == null || oDsCalendar.Tables.Count == 0 || oDsCalendar.Tables[0].Rows.Count == 0 || oDsCalendar.Tables[0].Rows[0]["CALENDAR_DATE"].ToString().Length == 0)
                            {
                                lstMsgParams = new List<string>();
                                lstMsgParams.Add(sRuleDescription);

                                sSuccessMessage = CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)Messages_Task.DateCriteriaFailed, lstMsgParams).ToString();
                                moTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iMainTaskid, sSuccessMessage, CEnumerator.Objects.Task, iRuleID, sRefRuleColumnText, CEnumerator.ReturnCode.Fail, CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)Messages_Task.UnabletoGetRefeerenceDate, null), -1, CEnumerator.ErrorType.Fail);
                                bAddRow = false;
                                sWorkingDate = String.Empty;
                                sRefconstraintPlanFinishDate = String.Empty;
                                bFinishRuleDate = false;
                                bConsForCastFlag = false;
                                bPlanFlag = false;
                                bForCastFlag = false;
                            }
                            else
                            {
                                // END_DATE is preferred when the query returns one. Otherwise
                                // CALENDAR_DATE is used, and the finish columns later get 23:59
                                // appended to that day.
                                if (oDsCalendar.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0)
                                {
                                    sEndDate = oDsCalendar.Tables[0].Rows[0]["END_DATE"].ToString();
                                }
                                else
                                {
                                    sEndDate = oDsCalendar.Tables[0].Rows[0]["CALENDAR_DATE"].ToString();
                                }

                                // The raw calendar value is kept in sOperParamExtended before
                                // conversion, because sEndDate is overwritten with the converted
                                // result.
                                sOperParamExtended = sEndDate;
           
                                // The value is passed to ConvertTimeZone with the server's local
                                // zone as source and moBaton.clientTimeZone as target. All later
                                // comparisons and stored dates use this converted text.
                                sEndDate = moUtility.ConvertTimeZone(sOperParamExtended, TimeZoneInfo.Local, moBaton.clientTimeZone);
                               
                                // Only one INPUT_MAIN row is added per task, on the first rule
                                // that reaches this point. PROCESS_ID and TASK_ID both hold the
                                // task id.
                                if (oDsSchemaUpdateTask.Tables["INPUT_MAIN"].Select("PROCESS_ID=" + iMainTaskid).Length == 0)
                                {
                                    orRuleUpdate = oDsSchemaUpdateTask.Tables["INPUT_MAIN"].NewRow();
                                    orRuleUpdate["PROCESS_ID"] = iMainTaskid;
                                    orRuleUpdate["TASK_ID"] = iMainTaskid;
                                    orRuleUpdate["SKIP_TASK_RULE_CUSTOM_PROPERTY"] = 1;
                                    oDsSchemaUpdateTask.Tables["INPUT_MAIN"].Rows.Add(orRuleUpdate);
                                }

                                // Each successful rule adds exactly one row. Later rules of the
                                // same task can read this row as a reference or constraint date.
                                orNewRuleRow = oDsSchemaUpdateTask.Tables["INPUT_RULE_UPDATE"].NewRow();
                                orNewRuleRow["PROCESS_ID"] = iMainTaskid;
                                orNewRuleRow["RULE_ID"] = iRuleID;
                                orNewRuleRow["RULE_DESCRIPTION"] = sRuleDescription;

                                // Worked cases for IS_PLANNED_AS_FORECAST: "1" writes both plan
                                // and forecast finish, "2" writes only forecast finish, and
                                // anything else writes only plan finish.
                                if (!bForCastFlag)
                                {
                                    if (oDsCalendar.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0)
                                    {
                                        orNewRuleRow["PLAN_FINISH_DATE"] = sEndDate;                                      
                                    }
                                    else
                                    {
                                        // A bare calendar day is stamped 23:59 in invariant
                                        // yyyy/MM/dd form, so the finish falls at the end of that
                                        // day.
                                        orNewRuleRow["PLAN_FINISH_DATE"] = Convert.ToDateTime(sEndDate).ToString("yyyy/MM/dd 23:59", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                }

                                // bPlanFlag together with !bForCastFlag gives both columns.
                                // bForCastFlag alone skips the plan column above.
                                if (bPlanFlag || bForCastFlag)
                                {
                                    if (oDsCalendar.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0)
                                    {
                                        orNewRuleRow["FORECAST_FINISH_DATE"] = sEndDate;
                                    }
                                    else
                                    {
                                        orNewRuleRow["FORECAST_FINISH_DATE"] = Convert.ToDateTime(sEndDate).ToString("yyyy/MM/dd 23:59", System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                   
                                }

                                // The row is added before the constraint check, so a constraint
                                // breach only produces a warning and never blocks the update.
                                oDsSchemaUpdateTask.Tables["INPUT_RULE_UPDATE"].Rows.Add(orNewRuleRow);

                                // The check runs only when both a constraint date and a constraint
                                // operator are present. Otherwise the result is accepted without
                                // comparison.
                                if ((sRefconstraintPlanFinishDate.Length > 0) && (sConsOperParam.Length > 0))
                                {
                                    // "<" requires the end date to be no later than the constraint
                                    // date, so an equal date passes. ">" requires it to be no
                                    // earlier.
                                    if (sConsOperParam.ToUpper().Equals("<"))
                                    {
                                        if (Convert.ToDateTime(sEndDate) > Convert.ToDateTime(sRefconstraintPlanFinishDate))
                                        {
                                            // Task constraints name only the date label. Rule
                                            // constraints also name the constraining rule, as in
                                            // "<rule>'s <label>".
                                            if (Convert.ToInt32(OdsChild.Tables[0].Rows[iInnerRow]["CONSTRAINT_REF_TYPE"].ToString()).Equals((int)CEnumerator.RefType.Task))
                                            {
                                                sConstraintMessage = CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)CEnumerator.Messages_Task.GreaterThanTaskConstraintDate, null).ToString()
                                                                 + sRefConstraintColumnText + ".";
                                            }
                                            else
                                            {
                                                sConstraintMessage = CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)CEnumerator.Messages_Task.GreaterThanRuleConstraintDate, null).ToString()
                                                                 + sConstraintRuleDescription + "'s " + sRefConstraintColumnText + ".";
                                            }

                                            sSuccessMessage = CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)Messages_Task.DateWarning, null).ToString() + sRuleDescription;
                                            // Warning rows carry status SuccessWithNotification.
                                            // If ManageTask later fails for this task, these rows
                                            // are removed again.
                                            moTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iMainTaskid, sSuccessMessage, CEnumerator.Objects.Task, iRuleID, sRefRuleColumnText, CEnumerator.ReturnCode.SuccessWithNotification, sConstraintMessage, -1, CEnumerator.ErrorType.Fail);
                                            // Once set, this flag stays true for the rest of the
                                            // call, turning an otherwise clean run into
                                            // SuccessWithNotification.
                                            bCheckConstraintDays = true;
                                        }
                                    }
                                    else if (sConsOperParam.ToUpper().Equals(">"))
                                    {
                                        if (Convert.ToDateTime(sEndDate) < Convert.ToDateTime(sRefconstraintPlanFinishDate))
                                        {
                                            if (Convert.ToInt32(OdsChild.Tables[0].Rows[iInnerRow]["CONSTRAINT_REF_TYPE"].ToString()).Equals((int)CEnumerator.RefType.Task))
                                            {
                                                sConstraintMessage = CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)CEnumerator.Messages_Task.LessThanTaskConstraintDate, null).ToString()
                                                                 + sRefConstraintColumnText + ".";
                                            }
                                            else
                                            {
                                                sConstraintMessage = CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)CEnumerator.Messages_Task.LessThanRuleConstraintDate, null).ToString()
                                                                 + sConstraintRuleDescription + "'s  " + sRefConstraintColumnText + ".";
                                            }

                                            sSuccessMessage = CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)Messages_Task.DateWarning, null).ToString() + sRuleDescription;
                                            moTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iMainTaskid, sSuccessMessage, CEnumerator.Objects.Task, iRuleID, sRefRuleColumnText, CEnumerator.ReturnCode.SuccessWithNotification, sConstraintMessage, -1, CEnumerator.ErrorType.Fail);
                                            bCheckConstraintDays = true;
                                        }
                                    }
                                }

                                // This resets per-rule state so the next rule starts with an empty
                                // reference and constraint. dDaysExtended and the
                                // descriptions are not reset here.
                                sRefRuleColumnName = String.Empty;
                                sWorkingDate = String.Empty;
                                sConstraintRefRuleColumnName = String.Empty;
                                sRefconstraintPlanFinishDate = String.Empty;
                                sOperParam = String.Empty;
                                sConsOperParam = String.Empty;
                                bPlanFlag = false;
                                bForCastFlag = false;
                                iDurationDays = 0;
                                oDsRef = null;
                                oDsRefConstraint = null;
                                bFinishRuleDate = false;
                                bConsForCastFlag = false;
                            }
                        }
                    }

                    // ManageTask runs once per task, and only if at least one of its rules
                    // produced a date. Tasks whose rules all failed are never sent.
                    if (oDsSchemaUpdateTask.Tables["INPUT_MAIN"].Rows.Count > 0)
                    {
                        // Any result other than Complete counts as failure, including Success and
                        // SuccessWithNotification.
                        if (ManageTask(ref oDsSchemaUpdateTask, CEnumerator.Task.Operations.UpdateRule) != CEnumerator.ReturnCode.Complete)
                        {
                            if (oDsInput.Tables["PROCESS_DETAILS"].Rows.Count > 0)
                            {
                                // This removes only this task's SuccessWithNotification warnings,
                                // since the dates they describe were not saved. Fail rows from
                                // individual rules are kept.
                                oDrChild = oDsInput.Tables["PROCESS_DETAILS"].Select("PROCESS_ID=" + iMainTaskid + " AND PROCESS_STATUS=" + (int)CEnumerator.ReturnCode.SuccessWithNotification + "");

                                if (oDrChild != null && oDrChild.Length > 0)
                                {
                                    for (iCount = 0; iCount < oDrChild.Length; iCount++)
                                    {
                                        oDsInput.Tables["PROCESS_DETAILS"].Rows.Remove(oDrChild[iCount]);
                                    }
                                }
                            }

                            // The detail text is taken from moBaton.Messages: the second-to-last
                            // entry when there are two or more, otherwise the last. With no
                            // messages the index becomes -1, and the resulting exception is
                            // handled by the catch.
                            if (moBaton.Messages.Count > 1)
                            {
                                sEndDate = moBaton.Messages[moBaton.Messages.Count - 2];
                            }
                            else
                            {
                                sEndDate = moBaton.Messages[moBaton.Messages.Count - 1];
                            }

                            sSuccessMessage = CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)Messages_Task.UpdateRuleRelatedToTask, null).ToString();
                            // The task-level failure row uses the task id in the rule-id slot, and
                            // the borrowed message as its detail text.
                            moTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iMainTaskid, sSuccessMessage, CEnumerator.Objects.Task, iMainTaskid, sRefRuleColumnText, CEnumerator.ReturnCode.Fail, sEndDate, -1, CEnumerator.ErrorType.Fail);
                            // One failed task update makes the whole call return Fail, but the
                            // remaining tasks are still processed.
                            bAddRow = false;
                        }
                    }
                    else if (oDsMain.Tables[0].Rows.Count == 1)
                    {
                        // This is set only when the run covers a single task and that task
                        // produced no INPUT_MAIN row.
                        bOneRule = true;
                    }
                }

                // Mapping of the flags to the result: no failures, no warnings and bOneRule give
                // Success. Any warning without failure gives SuccessWithNotification. Any failure
                // gives Fail. No failures and no warnings otherwise give Complete. Example: three
                // tasks all saved cleanly return Complete.
                if ((bAddRow && !bCheckConstraintDays) && (bOneRule))
                {
                    enmReturnCode = CEnumerator.ReturnCode.Success;
                }
                else if (bAddRow && bCheckConstraintDays)
                {
                    enmReturnCode = CEnumerator.ReturnCode.SuccessWithNotification;
                }
                else if (!bAddRow)
                {
                    enmReturnCode = CEnumerator.ReturnCode.Fail;
                }
                else if (bAddRow && !bCheckConstraintDays)
                {
                    enmReturnCode = CEnumerator.ReturnCode.Complete;
                }
            }
            catch (Exception err)
            {
                // Parse errors, invalid date text and database exceptions end up here. The whole
                // run stops, and rows already written to PROCESS_DETAILS stay in the caller's
                // dataset.
                lstMsgParams = new List<string>();
                lstMsgParams.Add(err.Message);
                // The error is reported only through moBaton.Messages, tagged
                // UnableToProcessRuleDateCriteria with the exception text. The caller sees just
                // the Fail code.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)CEnumerator.Messages_Task.UnableToProcessRuleDateCriteria, lstMsgParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // This closes the tracking opened at the start and releases local references. It
                // runs after early returns and after exceptions alike.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndTrackPerformance);
                oDiagnostics = null;
                mODBM = null;
                lstMsgParams = null;
                lstParameters = null;
                moTools = null;
                oDsMain = null;
                OdsChild = null;
                oDsCalendar = null;
                oDsSchemaUpdateTask = null;
                oDTProcessDetails = null;
                orRuleUpdate = null;
                orNewRuleRow = null;
                oDsRef = null;
                moUtility = null;
            }
            // A run that threw returns Fail here, since the result-mapping block was never
            // reached.
            return enmReturnCode;
        }

        /// <summary>
        /// The GetTaskRuleDateCriteriaDetails
        /// </summary>
        /// <param name="iTaskid">The iTaskid<see cref="int"/></param>
        /// <returns>The <see cref="DataSet"/></returns>
        public DataSet GetTaskRuleDateCriteriaDetails(int iTaskid)
        {
            // Reads the date-criteria rows for one task and returns them with the first table
            // renamed RULE_CRITERIA_DTL. Invalid input and missing results are thrown as
            // NucleusException rather than caught, so the caller must handle them. The finally
            // block still ends performance tracking on every path.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager mODBM = new CDBManager(ref moBaton);
            DataSet oDataSet = null;
            List<string> lstParameters = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TrackPerformance);

                // Zero and negative ids are rejected before any query runs.
                if (iTaskid < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)CEnumerator.Messages_Task.TaskIdCannotBeNull));
                }

                lstParameters = new List<string>();
                lstParameters.Add(iTaskid.ToString());

                //Note: Calling a method in the factory to get sql
                oDataSet = mODBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Task, (int)CEnumerator.Resources_Task.GetTaskRuleDateCriteria, lstParameters));

                // A dataset with at least one table passes even when that table has no rows, so
                // the caller may receive an empty RULE_CRITERIA_DTL.
                if (oDataSet == null || oDataSet.Tables.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Task, (int)CEnumerator.Messages_Task.UnableToGettaskRuleDetails));
                }

                // Only the first table is renamed. Callers locate the rows by this name.
                oDataSet.Tables[0].TableName = "RULE_CRITERIA_DTL";
            }
            finally
            {
                // This runs whether the method returns normally or throws, so the tracking started
                // above is always closed.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndTrackPerformance);
                lstParameters = null;
                oDiagnostics = null;
                mODBM = null;
            }
            // The dataset is returned directly from the database call, with no copy made.
            return oDataSet;
        }

        #endregion
    }
    #endregion
}
