/*
 * Applies a batch of field changes to the rules of one task and then runs the follow-up work those
 * changes call for. It checks the input DataSet and reads the task's progress value type. Unless
 * every row is only a custom-property update, it loads the current rule rows. It then builds one
 * UPDATE statement per input row, plus extra statements for internal-text changes, overridden
 * actual dates and task-level date refresh, and runs them in the order they were queued. After the
 * writes it may create sub rules, correct schedules, recalculate percentage progress, reforecast
 * one rule, and save each rule's custom properties through CCustomProperties. Errors this method
 * reports go into moBaton.Messages before it returns Failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix
{


    /// <summary>
    /// Business Logic class for WBS and associated activities.
    /// </summary>
    public partial class CWorkBreakdownStructure
    {

        #region ProgressManagement
        /// <summary>
        /// Updating Task Rules along with creation of sub rules
        /// </summary>
        /// <param name="oDsInput">
        /// oDsInput.Tables["INPUT_MAIN"]
        /// Table containing Task ID
        /// Mandatory Fields - TASK_ID --> (INT) TaskID
        ///                    PROCESS_ID
        ///                    SKIP_TASK_RULE_CUSTOM_PROPERTY (optional)
        ///                               Value '1' - Custom property update skipped
        ///                               No Value - Custom property update happens
        /// oDsInput.Tables["INPUT_RULE_UPDATE"]
        /// Table containing Rule ID and the values for update of rules
        /// Mandatory Fields - RULE_ID --> (INT) TaskRuleID to be updated
        /// Fields that should be modified in the WBS_TASK_RULES are given as columns in the table
        /// For example if ACT_FINISH_DATE is to be updated along with LCS Code
        /// Table would be
        /// RULE_ID   |   ACT_FINISH_DATE (DATETIME)   |   STATUS_CODE(String)
        /// 5               2022/08/15 10:05:01.212             LCS05
        /// Only fields with a value in the table would be updated
        /// in the above example other fields remain unchanged
        /// oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"]
        /// Table containing rule custom properties
        /// Mandatory Fields - OBJECT_TYPE --> (INT) Object type of task rule
        ///                    OBJECT_ID  --> (INT) associated rule ID
        ///                    PROCESS_ID
        ///                    CHAR_FIELD --> COLUMN_NAME from View CONFIG - OBJECTS_CUSTOM_PROPERTY
        ///                    CHAR_VALUE --> The value given by user for the custom property
        ///                    LOV_ID --> LOV ID from table LOV if custom property type is for which LOV is maintained
        /// </param>
        /// <returns>Error code from CRoutine</returns>
        private ReturnCode UpdateTaskRule(DataSet oDsInput)
        {
            // The diagnostics object shares moBaton; its entry call at the start of the try and
            // its exit call in the finally block bracket every path out of the method, including
            // early returns and exceptions.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMngr;
            CTools oTools;
            CWorkBreakdownStructure oWorkBreakdownStructure = null;
            // Starts as Failure and is set to Successful only once all steps finish, so every
            // early return in the method reports Failure without further assignment.
            ReturnCode eReturnCode = ReturnCode.Failure;
            DataSet oDs = null;
            DataSet oDsParms = null;
            DataSet oDsRuleMasters = null;
            DataSet oDsRules = null;
            DataSet oDsTaskRule = null;
            DataRow[] oDrRuleInfo = null;
            List<string> oStrArr = null;
            List<string> oStrArr2 = null;
            List<string> oStrArrSql = null;
            string sSQL = string.Empty;
            string sAppStatCode = string.Empty;
            string sIntrStatCode = string.Empty;
            string sLcsCode = string.Empty;
            string sWfTeamId = string.Empty;
            string sStageName = string.Empty;
            string sWfStageMode = string.Empty;
            string sRuleDescription = string.Empty;
            string sUserHrId = string.Empty;
            string sLinkType = string.Empty;
            string sCurrActFinishDate = string.Empty;
            string sOverridenVal = string.Empty;
            string sAssocType = string.Empty;
            string sDocNoGenKey = string.Empty;
            string sDocAttached = string.Empty;
            string sLogMessage = string.Empty;
            decimal dValue;
            // A value of -1 means "this row gave no parsable completion percentage". It is reset
            // for each input row and read by the override step, which only replaces the stored
            // percentage when this value is zero or more.
            decimal dRuleCompletionPercent = -1;
            // Becomes true when every INPUT_RULE_UPDATE row has PURPOSE equal to
            // UpdateCustomProperty. In that case the rule cache is not loaded, the override step
            // is skipped and percentage progress is not recalculated; the field updates and custom
            // properties still run.
            bool bIsSingleRuleAllFilterPassed = false;
            // Set once any row carries early, late, plan or forecast finish date text. It is never
            // cleared inside the loop, so a single such row is enough to trigger schedule
            // correction after the writes.
            bool bIsRecalcRequired = false;
            int iCurrTaskRevno = -1;
            int iTaskValueType = -1;
            int iTaskID = -1;
            int iRuleId = -1;
            // Stays -1 unless the weighted-rule step finds that the latest actual finish date in
            // the input differs from the stored one. It then holds that rule's id. That rule is
            // excluded from copying its actual date into the forecast, and it is later passed to
            // ReforecastTaskRule.
            int iCreateRuleId = -1;
            // Holds the task setting UPDATE_RULE_ACTUAL_DATE_AS_FORECAST. Only the value 1 makes
            // the update loop write each row's actual finish date into FORECAST_FINISH_DATE.
            int iUpdateActDate = -1;
            int iWbsId = -1;
            // dtCurr and dtNew are overwritten by DateTime.TryParse in the override step. On a
            // failed parse TryParse sets them to DateTime.MinValue, so two unparsable values
            // compare as equal there.
            DateTime dtCurr = DateTime.Now;
            DateTime dtNew = DateTime.Now;
            CCustomProperties oCustomProperties = null;
            DataSet oDsUpdateTaskRuleCustomProp = null;
            DataRow oDr = null;
            int iWbsTaskRuleID = -1;
            int iValidateCustomProp = -1;
            DataSet oDsInfo = null;
            // Set from INPUT_MAIN.SKIP_TASK_RULE_CUSTOM_PROPERTY; when true, the whole
            // custom-property block at the end is skipped, not only its validation.
            bool bSkipCustomPropertyValidation = false;
            // Recomputed for each rule in the custom-property loop. When true it becomes the
            // default of the SKIP_MANDATORY_CHECK column given to SaveCustomProperties.
            bool bHasManCustPropMissing = false;
            int iRuleType = -1;
            try
            {
                // Entry diagnosis is recorded before any validation, so rejected inputs are traced
                // too.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicEntryDiagnosis);
                #region ValidationAndPrelim
                // The input must have at least two tables and an INPUT_MAIN table with a row whose
                // TASK_ID parses as an int. The parse fills iTaskID for every later step. If any
                // part fails, message 2 is queued and Failure is returned before any database
                // work.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskID))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchIPS, 2), string.Empty, -1, -1, string.Empty, 1);
                    return eReturnCode;
                }
                // Further input checks run in order. If either does not return Successful, this
                // method returns Failure without adding a message of its own.
                if (ValidateDataUpdateTaskRule(oDsInput) != ReturnCode.Successful)
                {
                    return eReturnCode;
                }

                if (ValidateUpdateTaskRule(oDsInput) != ReturnCode.Successful)
                {
                    return eReturnCode;
                }

                // This list first collects the two rule-cache queries. It is replaced by a fresh
                // list before the update loop, so the cache queries are never re-run with the
                // updates.
                oStrArrSql = new List<string>();
                oDBMngr = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // A null oDsParms is passed by ref, and MakeParm builds the TASK_ID filter into
                // it. PROGRESS_VALUE_TYPE decides the weighted-rule branch, the milestone branches
                // and how PLANNED_VALUE is filled. If it cannot be read, message 515 is queued.
                CSQLManager.MakeParm(ref oDsParms, "TASK_ID", CEnumerator.DBManager.DataTypes.INT32, iTaskID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                if (oDBMngr.GetFieldValue("WBS_DETAILS", "PROGRESS_VALUE_TYPE", ref iTaskValueType, oDsParms) != ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchIPS, 515), string.Empty, -1, -1, string.Empty, 1);
                    return eReturnCode;
                }
                //This flag indicates that all the rules in the update array are only for a custom property update
                if (oDsInput.Tables["INPUT_RULE_UPDATE"].Columns.Contains("PURPOSE"))
                {
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Select("PURPOSE = " + ((int)CEnumerator.ProgressManagement.TaskRuleUpdateOptions.UpdateCustomProperty).ToString()).Length == oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Count)
                    {
                        bIsSingleRuleAllFilterPassed = true;
                    }
                }
                #endregion

                #region Cache Reloading
                // The rule cache is needed by the override step, which runs under the same
                // condition. This keeps oDsRules non-null wherever it is read.
                if (!bIsSingleRuleAllFilterPassed)
                {
                    oDsParms = new DataSet();
                    CSQLManager.MakeParm(ref oDsParms, "TASK_ID", CEnumerator.DBManager.DataTypes.INT32, iTaskID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // The task revision is read with the return value unchecked. It is passed to
                    // the rule-info query and may be read again later for internal-text changes.
                    oDBMngr.GetFieldValue("WBS_DETAILS", "TASK_REVNO", ref iCurrTaskRevno, oDsParms);

                    oStrArr = new List<string>();
                    oStrArr.Add(iTaskID.ToString());
                    oDsRuleMasters = new DataSet();
                    // The result is used only to choose which SQL fragment goes into the
                    // default-rules query below: fragment 250 when at least one row came back,
                    // otherwise fragment 251.
                    oDsRuleMasters = oDBMngr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 252, oStrArr), false);
                    sSQL = string.Empty;
                    oStrArr = new List<string>();
                    oStrArr.Add(iTaskID.ToString());
                    // The query template is filled in this argument order: task id, the Default
                    // rule-type number, the fragment chosen above, fragment 302, then an empty
                    // string. Reordering the adds changes which placeholder gets which value.
                    oStrArr.Add(((int)CEnumerator.ProgressManagement.TaskRuleType.Default).ToString());
                    if (oDsRuleMasters != null && oDsRuleMasters.Tables.Count > 0 && oDsRuleMasters.Tables[0].Rows.Count > 0)
                    {
                        oStrArr.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 250));
                    }
                    else
                    {
                        oStrArr.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 251));
                    }
                    oStrArr.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 302));
                    oStrArr.Add(string.Empty);
                    oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 49, oStrArr));//DefaultRules
                    oStrArr = new List<string>();
                    oStrArr.Add(iTaskID.ToString());
                    oStrArr.Add(iCurrTaskRevno.ToString());
                    // The rule-info query is keyed by task id and the revision just read, so a
                    // failed revision read (still -1) feeds -1 into this query.
                    oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 220, oStrArr));//RuleInfo
                    // Both queries go in one GetData call. At least two result tables are
                    // required; otherwise message 26 is queued and Failure is returned.
                    oDsRules = oDBMngr.GetData(oStrArrSql, false);
                    if (oDsRules == null || oDsRules.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBManager, 26), string.Empty, -1, -1, string.Empty, 1);
                        return eReturnCode;
                    }

                    // The first result table is named RULES_INFO and the second RULES_CUSTOM_INFO.
                    // The override step looks rows up by RULE_ID in RULES_INFO, so the order of
                    // the two queries above must match these names.
                    oDsRules.Tables[0].TableName = "RULES_INFO";
                    oDsRules.Tables[1].TableName = "RULES_CUSTOM_INFO";
                }
                #endregion

                #region FcActDateProcessing
                // This step runs only for weighted-rule tasks. It decides which rule, if any,
                // needs reforecasting and reads the task setting that copies actual dates into
                // forecasts.
                if (iTaskValueType == (int)CEnumerator.ProgressManagement.TaskValueType.WeightedRule)
                {
                    // Continues only if at least one row has an actual finish date that is neither
                    // null nor an empty string.
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Select("ACT_FINISH_DATE IS NOT NULL AND ACT_FINISH_DATE <> ''").Length > 0)
                    {
                        // Selects the rows that carry the latest actual finish date in the batch,
                        // and only the first of them is used. For example, if rule 5 has an
                        // earlier date and rule 7 a later one, rule 7 is checked.
                        oDrRuleInfo = oDsInput.Tables["INPUT_RULE_UPDATE"].Select("ACT_FINISH_DATE = MAX(ACT_FINISH_DATE)");
                        if (oDrRuleInfo.Length > 0)
                        {
                            oDsParms = null;
                            CSQLManager.MakeParm(ref oDsParms, "TASK_ID", CEnumerator.DBManager.DataTypes.INT32, iTaskID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oDsParms, "RULE_ID", CEnumerator.DBManager.DataTypes.INT32, oDrRuleInfo[0]["RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oDsParms, "ACT_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDrRuleInfo[0]["ACT_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // Counts stored rules that match the task, the rule and exactly that
                            // date. A count of zero means the stored date differs or the rule row
                            // does not match, and that rule becomes the one to reforecast.
                            if (oDBMngr.GetRowCount("WBS_TASK_RULES", "RULE_ID", oDsParms) == 0)
                            {
                                // If RULE_ID does not parse, TryParse leaves iCreateRuleId at 0.
                                // The later "greater than zero" check then skips reforecasting.
                                int.TryParse(oDrRuleInfo[0]["RULE_ID"].ToString(), out iCreateRuleId);
                                oStrArr = new List<string>();
                                oStrArr.Add(iTaskID.ToString());
                                oStrArr.Add(iCreateRuleId.ToString());
                                oDsTaskRule = new DataSet();
                                oDsTaskRule = oDBMngr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 155, oStrArr), false);
                                if (oDsTaskRule != null && oDsTaskRule.Tables.Count > 0 && oDsTaskRule.Tables[0].Rows.Count > 0 && oDsTaskRule.Tables[0].Rows[0]["ACT_FINISH_DATE"].ToString().Length > 0)
                                {
                                    // The currently stored actual date is captured before the
                                    // updates run, formatted as year/month/day with milliseconds,
                                    // and later handed to ReforecastTaskRule. It stays empty when
                                    // no stored date exists.
                                    sCurrActFinishDate = DateTime.Parse(oDsTaskRule.Tables[0].Rows[0]["ACT_FINISH_DATE"].ToString()).ToString("yyyy/MM/dd HH:mm:ss.fff");
                                }
                            }
                        }
                    }
                    oDs = new DataSet();
                    oStrArr = new List<string>();
                    oStrArr.Add(iTaskID.ToString());
                    // FilterFields narrows the task query to the single column
                    // UPDATE_RULE_ACTUAL_DATE_AS_FORECAST. When no row comes back, iUpdateActDate
                    // stays -1 and no actual date is copied into a forecast.
                    oDs = oDBMngr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 5, oStrArr), "UPDATE_RULE_ACTUAL_DATE_AS_FORECAST"), false);
                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDs.Tables[0].Rows[0]["UPDATE_RULE_ACTUAL_DATE_AS_FORECAST"].ToString(), out iUpdateActDate);
                    }

                }
                #endregion

                // Starts a new statement list for the writes. The statements are only executed
                // after the loop ends, so a Failure return inside the loop leaves the database
                // untouched by this batch.
                oStrArrSql = new List<string>();
                // Each input row yields one update of its rule. It may also yield internal-text
                // statements and an override update, all appended in row order.
                for (int iRow = 0; iRow < oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Count; iRow++)
                {
                    #region UpdateFieldQueries
                    // A RULE_ID that does not parse stops the whole batch with message 2. Because
                    // nothing has been executed yet, the earlier rows are not written either.
                    if (!int.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["RULE_ID"].ToString(), out iRuleId))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchIPS, 2), string.Empty, -1, -1, string.Empty, 1);
                        return eReturnCode;
                    }
                    // Per-row state is reset here. oDs gets a new DataSet so the SET parameters of
                    // the previous row do not carry into this row's statement.
                    dRuleCompletionPercent = -1;
                    dValue = decimal.Zero;
                    sRuleDescription = string.Empty;
                    oDs = new DataSet();

                    // Only columns with a non-null value become SET parameters, so the stored
                    // values of the other columns stay unchanged. Every column read here must
                    // exist in INPUT_RULE_UPDATE, or the indexer throws and the catch block
                    // reports message 1.
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["RULE_DESCRIPTION"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "RULE_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["RULE_DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["COMPLETION_PERCENTAGE"] != DBNull.Value)
                    {
                        // If the percentage cannot be parsed as a decimal, the sentinel -1 is
                        // kept. The override step then treats the row as giving no percentage,
                        // even though the raw text was still queued as a parameter.
                        CSQLManager.MakeParm(ref oDs, "COMPLETION_PERCENTAGE", CEnumerator.DBManager.DataTypes.DECIMAL, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["COMPLETION_PERCENTAGE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

                        if (!decimal.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["COMPLETION_PERCENTAGE"].ToString(), out dRuleCompletionPercent))
                        {
                            dRuleCompletionPercent = -1;
                        }
                        // For MilestonePeriod1 tasks PLANNED_VALUE comes from its own input
                        // column. For every other type it mirrors the completion percentage, so an
                        // input of 40 also sets PLANNED_VALUE to 40.
                        if (iTaskValueType == (int)CEnumerator.ProgressManagement.TaskValueType.MilestonePeriod1)
                        {
                            CSQLManager.MakeParm(ref oDs, "PLANNED_VALUE", CEnumerator.DBManager.DataTypes.DECIMAL, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["PLANNED_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDs, "PLANNED_VALUE", CEnumerator.DBManager.DataTypes.DECIMAL, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["COMPLETION_PERCENTAGE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                    }
                    // With the setting at 1, a non-blank actual date is written as the forecast
                    // date for every rule except the one picked for reforecasting. When
                    // iCreateRuleId is still -1, no valid rule id matches it, so all rows qualify.
                    // Otherwise an explicit FORECAST_FINISH_DATE is used when present.
                    if (iUpdateActDate == 1 && iCreateRuleId != iRuleId && oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["ACT_FINISH_DATE"].ToString().Trim().Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDs, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["ACT_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    else if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["FORECAST_FINISH_DATE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["FORECAST_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["PLAN_FINISH_DATE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["ACT_FINISH_DATE"] != DBNull.Value)
                    {
                        // The actual date is written directly unless the task is MilestonePeriod1
                        // and the row is not of type Rule. Those rows get their actual date
                        // through CreateTaskSubRule after the writes instead.
                        if (iTaskValueType != (int)CEnumerator.ProgressManagement.TaskValueType.MilestonePeriod1 || oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["RULE_TYPE"].ToString().Equals(((int)CEnumerator.ProgressManagement.TaskRuleType.Rule).ToString()))
                        {
                            CSQLManager.MakeParm(ref oDs, "ACT_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["ACT_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["SL_NO"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "SL_NO", CEnumerator.DBManager.DataTypes.INT32, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["SL_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["RULE_TEXT"] != DBNull.Value)
                    {
                        // sRuleDescription is set from RULE_TEXT here. For rows that reach the
                        // override step it is replaced by the stored RULE_TEXT_INTERNAL, which is
                        // the text searched there.
                        sRuleDescription = oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["RULE_TEXT"].ToString();
                        CSQLManager.MakeParm(ref oDs, "RULE_TEXT", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["RULE_TEXT"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["RULE_TEXT_INTERNAL"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "RULE_TEXT_INTERNAL", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["RULE_TEXT_INTERNAL"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["WF_TEAM_ID"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.INT32, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["WF_TEAM_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["STAGE_NAME"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "STAGE_NAME", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["STAGE_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    // The input column STATUS_CODE is stored in the LCS_CODE column, so callers
                    // name the life-cycle stage differently from the table.
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["STATUS_CODE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "LCS_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["APP_STAT_CODE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["APP_STAT_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["INTR_STAT_CODE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "INTR_STAT_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["INTR_STAT_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    // The input column USER_REV_NO is stored as USER_REV_NO_VALUE, the same column
                    // the override step copies from the stored rule.
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["USER_REV_NO"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["USER_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["SCHEDULE_CODE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "SCHEDULE_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["SCHEDULE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["EARNED_VALUE"] != DBNull.Value)
                    {
                        // EARNED_VALUE is passed with the STRING data type, unlike the other
                        // numeric values, which use DECIMAL.
                        CSQLManager.MakeParm(ref oDs, "EARNED_VALUE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["EARNED_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    // PARENT_RULE_ID is set only for rows of type Rule that give a non-empty
                    // parent id. The check uses the string length rather than DBNull, so an empty
                    // string is also skipped.
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["RULE_TYPE"].ToString().Equals(((int)CEnumerator.ProgressManagement.TaskRuleType.Rule).ToString()) &&
                        oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["PARENT_RULE_ID"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDs, "PARENT_RULE_ID", CEnumerator.DBManager.DataTypes.DECIMAL, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["PARENT_RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["FORECASTED_VALUE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "FORECASTED_VALUE", CEnumerator.DBManager.DataTypes.DECIMAL, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["FORECASTED_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["CUST_PLANNED_VALUE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "CUST_PLANNED_VALUE", CEnumerator.DBManager.DataTypes.DECIMAL, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["CUST_PLANNED_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["REMARKS"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "REMARKS", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["EARLY_FINISH_DATE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "EARLY_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["EARLY_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["LATE_FINISH_DATE"] != DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref oDs, "LATE_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["LATE_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    // The edit time and login name are always added, so every input row produces
                    // an UPDATE even when it carries no other field.
                    CSQLManager.MakeParm(ref oDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Milli, true), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                    oStrArr2 = new List<string>();
                    // GetSetStatement turns the collected parameters into a SET clause using the
                    // client's time zone. The template takes the SET clause, task id and rule id
                    // in that order.
                    oStrArr2.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs));
                    oStrArr2.Add(iTaskID.ToString());
                    oStrArr2.Add(iRuleId.ToString());
                    oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 1023, oStrArr2));

                    // A change to the internal rule text queues six extra statements for the rule
                    // and logs the change when the rule has custom details.
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["RULE_TEXT_INTERNAL"] != DBNull.Value)
                    {
                        oDsParms = null;
                        CSQLManager.MakeParm(ref oDsParms, "TASK_ID", CEnumerator.DBManager.DataTypes.INT32, iTaskID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // The revision is read again here, because the cache step may not have run
                        // for custom-property-only batches. If the read fails, message 565 is
                        // queued and Failure is returned.
                        if (oDBMngr.GetFieldValue("WBS_DETAILS", "TASK_REVNO", ref iCurrTaskRevno, oDsParms) != ReturnCode.Successful)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchIPS, 565), string.Empty, -1, -1, string.Empty, 1);
                            return eReturnCode;
                        }
                        oStrArr = new List<string>();
                        oStrArr.Add(iTaskID.ToString());
                        oStrArr.Add(iRuleId.ToString());
                        // The statements come in pairs keyed (task, rule) and then (rule, task,
                        // revision). Their queued order is the order in which they later execute.
                        oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 2003, oStrArr));
                        oStrArr = new List<string>();
                        oStrArr.Add(iRuleId.ToString());
                        oStrArr.Add(iTaskID.ToString());
                        oStrArr.Add(iCurrTaskRevno.ToString());
                        oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 3011, oStrArr));
                        oStrArr = new List<string>();
                        oStrArr.Add(iTaskID.ToString());
                        oStrArr.Add(iRuleId.ToString());
                        oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 2043, oStrArr));
                        oStrArr = new List<string>();
                        oStrArr.Add(iRuleId.ToString());
                        oStrArr.Add(iTaskID.ToString());
                        oStrArr.Add(iCurrTaskRevno.ToString());
                        oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 3017, oStrArr));
                        oStrArr = new List<string>();
                        oStrArr.Add(iTaskID.ToString());
                        oStrArr.Add(iRuleId.ToString());
                        oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 2042, oStrArr));
                        oStrArr = new List<string>();
                        oStrArr.Add(iRuleId.ToString());
                        oStrArr.Add(iTaskID.ToString());
                        oStrArr.Add(iCurrTaskRevno.ToString());
                        oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 3016, oStrArr));
                        oDsParms = null;
                        CSQLManager.MakeParm(ref oDsParms, "TASK_ID", CEnumerator.DBManager.DataTypes.INT32, iTaskID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsParms, "RULE_ID", CEnumerator.DBManager.DataTypes.INT32, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // The log entry is written only when WBS_TASK_RULE_CUSTOM_DTLS has rows
                        // for this task and rule. It is written right away, before any of the
                        // queued statements run, and uses the row's RULE_DESCRIPTION text.
                        if (oDBMngr.GetRowCount("WBS_TASK_RULE_CUSTOM_DTLS", "CUSTOM_RULE_ID", oDsParms) > 0)
                        {
                            sLogMessage = "Rule '" + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["RULE_DESCRIPTION"].ToString()
                                + "': " + CMsgManager.GetMessage(CEnumerator.Modules.WrenchIPS, 321);
                            LogOperation(CEnumerator.LogOperations.RuleDescriptionUpdation, CEnumerator.Objects.TASK, iTaskID, iCurrTaskRevno, sLogMessage);
                        }
                    }

                    #region OverridingAddition
                    #region ActDateOverriden
                    // The override step needs the rule cache, so it runs only when the batch is
                    // not custom-property-only and the row has an actual finish date.
                    if (!bIsSingleRuleAllFilterPassed && oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["ACT_FINISH_DATE"] != DBNull.Value)
                    {
                        // Only rows of the Default rule type with a non-empty actual date are
                        // treated as possible manual overrides.
                        if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["ACT_FINISH_DATE"] != DBNull.Value &&
                            oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["ACT_FINISH_DATE"].ToString().Length > 0 &&
                            oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["RULE_TYPE"].ToString().Equals(((int)CEnumerator.ProgressManagement.TaskRuleType.Default).ToString()))
                        {
                            // Looks up the stored rule by RULE_ID. A rule missing from the cache
                            // is skipped silently, and only its normal update runs.
                            oDrRuleInfo = oDsRules.Tables["RULES_INFO"].Select("RULE_ID = " + iRuleId.ToString());
                            if (oDrRuleInfo != null && oDrRuleInfo.Length > 0)
                            {
                                /***
                                 * Cases:
                                 * 1. If actual date given and a different date is received for update then treat as manual overriding
                                 * 2. If actual date given and again a update with the same date then ignore
                                 ***/
                                DateTime.TryParse(oDrRuleInfo[0]["ACT_FINISH_DATE"].ToString(), out dtCurr);
                                DateTime.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["ACT_FINISH_DATE"].ToString(), out dtNew);
                                // Both dates are compared to the minute. A stored 10:05:01 and a
                                // new 10:05:59 count as the same, so no override is recorded,
                                // while 10:05 against 10:06 is recorded as an override.
                                if (dtCurr.ToString("dd-MM-yyyy HH:mm") != dtNew.ToString("dd-MM-yyyy HH:mm"))
                                {
                                    sRuleDescription = string.Empty;
                                    // From here on the searched text is the stored
                                    // RULE_TEXT_INTERNAL. Each field check below looks for a
                                    // "FIELD = value" fragment inside it.
                                    sRuleDescription = oDrRuleInfo[0]["RULE_TEXT_INTERNAL"].ToString();
                                    // Each stored field is copied into a local, or set to empty
                                    // when blank. An empty local makes its check below fail, so no
                                    // transfer is queued for that field.
                                    if (oDrRuleInfo[0]["USER_REV_NO_VALUE"].ToString().Length > 0)
                                    {
                                        sUserHrId = oDrRuleInfo[0]["USER_REV_NO_VALUE"].ToString();
                                    }
                                    else
                                    {
                                        sUserHrId = string.Empty;
                                    }
                                    if (oDrRuleInfo[0]["APP_STAT_CODE"].ToString().Length > 0)
                                    {
                                        sAppStatCode = oDrRuleInfo[0]["APP_STAT_CODE"].ToString();
                                    }
                                    else
                                    {
                                        sAppStatCode = string.Empty;
                                    }
                                    if (oDrRuleInfo[0]["INTR_STAT_CODE"].ToString().Length > 0)
                                    {
                                        sIntrStatCode = oDrRuleInfo[0]["INTR_STAT_CODE"].ToString();
                                    }
                                    else
                                    {
                                        sIntrStatCode = string.Empty;
                                    }
                                    if (oDrRuleInfo[0]["LCS_CODE"].ToString().Length > 0)
                                    {
                                        sLcsCode = oDrRuleInfo[0]["LCS_CODE"].ToString();
                                    }
                                    else
                                    {
                                        sLcsCode = string.Empty;
                                    }
                                    if (oDrRuleInfo[0]["WF_TEAM_ID"].ToString().Length > 0)
                                    {
                                        sWfTeamId = oDrRuleInfo[0]["WF_TEAM_ID"].ToString();
                                    }
                                    else
                                    {
                                        sWfTeamId = string.Empty;
                                    }
                                    if (oDrRuleInfo[0]["STAGE_NAME"].ToString().Length > 0)
                                    {
                                        sStageName = oDrRuleInfo[0]["STAGE_NAME"].ToString();
                                    }
                                    else
                                    {
                                        sStageName = string.Empty;
                                    }
                                    if (oDrRuleInfo[0]["WF_STAGE_MODE"].ToString().Length > 0)
                                    {
                                        sWfStageMode = oDrRuleInfo[0]["WF_STAGE_MODE"].ToString();
                                    }
                                    else
                                    {
                                        sWfStageMode = string.Empty;
                                    }
                                    if (oDrRuleInfo[0]["DOCUMENT_ATTACHED"].ToString().Length > 0)
                                    {
                                        sDocAttached = oDrRuleInfo[0]["DOCUMENT_ATTACHED"].ToString();
                                    }
                                    else
                                    {
                                        sDocAttached = string.Empty;
                                    }
                                    if (oDrRuleInfo[0]["ASSOCIATION_TYPE"].ToString().Length > 0)
                                    {
                                        sAssocType = oDrRuleInfo[0]["ASSOCIATION_TYPE"].ToString();
                                    }
                                    else
                                    {
                                        sAssocType = string.Empty;
                                    }
                                    if (oDrRuleInfo[0]["LINK_TYPE"].ToString().Length > 0)
                                    {
                                        sLinkType = oDrRuleInfo[0]["LINK_TYPE"].ToString();
                                    }
                                    else
                                    {
                                        sLinkType = string.Empty;
                                    }
                                    if (oDrRuleInfo[0]["DOC_GENO_KEY"].ToString().Length > 0)
                                    {
                                        sDocNoGenKey = oDrRuleInfo[0]["DOC_GENO_KEY"].ToString();
                                    }
                                    else
                                    {
                                        sDocNoGenKey = string.Empty;
                                    }

                                    // oDs is set to null so the override SET clause holds only the
                                    // fields chosen below and the override columns. The earlier
                                    // parameters of this row stay in the statement already queued.
                                    oDs = null;
                                    // A text field counts only when the stored value is non-empty
                                    // and the internal text contains FIELD = 'value, with the
                                    // value passed through CompileSQL. For example, a stored
                                    // LCS_CODE of LCS05 with LCS_CODE = 'LCS05 in the text queues
                                    // transfer statement 1129 with LifeCycleStage and LCS05, and
                                    // puts LCS05 back into the SET clause.
                                    if (sUserHrId.Length > 0 && sRuleDescription.Trim().Contains("USER_REV_NO_VALUE = '" + oTools.CompileSQL(sUserHrId)))
                                    {
                                        oStrArr2 = new List<string>();
                                        oStrArr2.Add(iTaskID.ToString());
                                        oStrArr2.Add(iRuleId.ToString());
                                        oStrArr2.Add(((int)CEnumerator.ProgressManagement.RuleTransferType.RevisionNumberUpdation).ToString());
                                        oStrArr2.Add(sUserHrId);
                                        oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 1129, oStrArr2));
                                        CSQLManager.MakeParm(ref oDs, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.STRING, oDrRuleInfo[0]["USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    }
                                    if (sAppStatCode.Length > 0 && sRuleDescription.Trim().Contains("APP_STAT_CODE = '" + oTools.CompileSQL(sAppStatCode)))
                                    {
                                        oStrArr2 = new List<string>();
                                        oStrArr2.Add(iTaskID.ToString());
                                        oStrArr2.Add(iRuleId.ToString());
                                        oStrArr2.Add(((int)CEnumerator.ProgressManagement.RuleTransferType.CorporateApprovalCode).ToString());
                                        oStrArr2.Add(sAppStatCode);
                                        oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 1129, oStrArr2));
                                        CSQLManager.MakeParm(ref oDs, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.STRING, oDrRuleInfo[0]["APP_STAT_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    }
                                    if (sIntrStatCode.Length > 0 && sRuleDescription.Trim().Contains("INTR_STAT_CODE = '" + oTools.CompileSQL(sIntrStatCode)))
                                    {
                                        oStrArr2 = new List<string>();
                                        oStrArr2.Add(iTaskID.ToString());
                                        oStrArr2.Add(iRuleId.ToString());
                                        oStrArr2.Add(((int)CEnumerator.ProgressManagement.RuleTransferType.InternalApprovalCode).ToString());
                                        oStrArr2.Add(sIntrStatCode);
                                        oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 1129, oStrArr2));
                                        CSQLManager.MakeParm(ref oDs, "INTR_STAT_CODE", CEnumerator.DBManager.DataTypes.STRING, oDrRuleInfo[0]["INTR_STAT_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    }
                                    if (sLcsCode.Length > 0 && sRuleDescription.Trim().Contains("LCS_CODE = '" + oTools.CompileSQL(sLcsCode)))
                                    {
                                        oStrArr2 = new List<string>();
                                        oStrArr2.Add(iTaskID.ToString());
                                        oStrArr2.Add(iRuleId.ToString());
                                        oStrArr2.Add(((int)CEnumerator.ProgressManagement.RuleTransferType.LifeCycleStage).ToString());
                                        oStrArr2.Add(sLcsCode);
                                        oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 1129, oStrArr2));
                                        CSQLManager.MakeParm(ref oDs, "LCS_CODE", CEnumerator.DBManager.DataTypes.STRING, oDrRuleInfo[0]["LCS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    }
                                    // Numeric fields are matched without quotes, so WF_TEAM_ID 12
                                    // needs "WF_TEAM_ID = 12" in the text. Because the match is a
                                    // substring search, it would also accept "WF_TEAM_ID = 123".
                                    if (sWfTeamId.Length > 0 && sRuleDescription.Trim().Contains("WF_TEAM_ID = " + sWfTeamId))
                                    {
                                        oStrArr2 = new List<string>();
                                        oStrArr2.Add(iTaskID.ToString());
                                        oStrArr2.Add(iRuleId.ToString());
                                        oStrArr2.Add(((int)CEnumerator.ProgressManagement.RuleTransferType.TeamId).ToString());
                                        oStrArr2.Add(sWfTeamId);
                                        oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 1129, oStrArr2));
                                        CSQLManager.MakeParm(ref oDs, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.INT32, oDrRuleInfo[0]["WF_TEAM_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    }
                                    // Statement 1131 takes only task, rule and transfer type, with
                                    // no value argument, unlike 1129. The stored value is still
                                    // written back through the SET clause.
                                    if (sDocAttached.Length > 0 && sRuleDescription.Trim().Contains("DOCUMENT_ATTACHED = " + sDocAttached))
                                    {
                                        oStrArr2 = new List<string>();
                                        oStrArr2.Add(iTaskID.ToString());
                                        oStrArr2.Add(iRuleId.ToString());
                                        oStrArr2.Add(((int)CEnumerator.ProgressManagement.RuleTransferType.MaterialStatus).ToString());
                                        oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 1131, oStrArr2));
                                        CSQLManager.MakeParm(ref oDs, "DOCUMENT_ATTACHED", CEnumerator.DBManager.DataTypes.INT32, oDrRuleInfo[0]["DOCUMENT_ATTACHED"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    }
                                    if (sAssocType.Length > 0 && sRuleDescription.Trim().Contains("ASSOCIATION_TYPE = " + sAssocType))
                                    {
                                        oStrArr2 = new List<string>();
                                        oStrArr2.Add(iTaskID.ToString());
                                        oStrArr2.Add(iRuleId.ToString());
                                        oStrArr2.Add(((int)CEnumerator.ProgressManagement.RuleTransferType.AssociationType).ToString());
                                        oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 1131, oStrArr2));
                                        CSQLManager.MakeParm(ref oDs, "ASSOCIATION_TYPE", CEnumerator.DBManager.DataTypes.INT32, oDrRuleInfo[0]["ASSOCIATION_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    }
                                    if (sLinkType.Length > 0 && sRuleDescription.Trim().Contains("LINK_TYPE = " + sLinkType))
                                    {
                                        oStrArr2 = new List<string>();
                                        oStrArr2.Add(iTaskID.ToString());
                                        oStrArr2.Add(iRuleId.ToString());
                                        oStrArr2.Add(((int)CEnumerator.ProgressManagement.RuleTransferType.LinkType).ToString());
                                        oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 1131, oStrArr2));
                                        CSQLManager.MakeParm(ref oDs, "LINK_TYPE", CEnumerator.DBManager.DataTypes.INT32, oDrRuleInfo[0]["LINK_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    }
                                    // DOC_GENO_KEY uses statement 1129 with its value but is
                                    // matched unquoted, like the numeric fields, and is typed
                                    // INT32 in the SET clause.
                                    if (sDocNoGenKey.Length > 0 && sRuleDescription.Trim().Contains("DOC_GENO_KEY = " + sDocNoGenKey))
                                    {
                                        oStrArr2 = new List<string>();
                                        oStrArr2.Add(iTaskID.ToString());
                                        oStrArr2.Add(iRuleId.ToString());
                                        oStrArr2.Add(((int)CEnumerator.ProgressManagement.RuleTransferType.DocumentNoGenKey).ToString());
                                        oStrArr2.Add(sDocNoGenKey);
                                        oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 1129, oStrArr2));
                                        CSQLManager.MakeParm(ref oDs, "DOC_GENO_KEY", CEnumerator.DBManager.DataTypes.INT32, oDrRuleInfo[0]["DOC_GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    }
                                    // The stored percentage is kept unless the row gave one that
                                    // parsed to zero or more. A stored 60 with an input of 80
                                    // writes 80, and a stored 60 with no input (sentinel -1)
                                    // writes 60 again. Nothing is written when the stored value is
                                    // blank.
                                    if (oDrRuleInfo[0]["COMPLETION_PERCENTAGE"].ToString().Length > 0)
                                    {
                                        decimal.TryParse(oDrRuleInfo[0]["COMPLETION_PERCENTAGE"].ToString(), out dValue);
                                        if (dRuleCompletionPercent >= decimal.Zero)
                                        {
                                            dValue = dRuleCompletionPercent;
                                        }
                                        CSQLManager.MakeParm(ref oDs, "COMPLETION_PERCENTAGE", CEnumerator.DBManager.DataTypes.DECIMAL, dValue.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    }
                                    // The override marker combines the login name and a
                                    // millisecond timestamp. OVERRIDDEN_BY and OVERRIDDEN_ON hold
                                    // the same facts in separate columns.
                                    sOverridenVal = "Overriden by " + moBaton.msLoginName + " on " + oTools.GetDate(CEnumerator.TimeAccuracy.Milli, true);
                                    CSQLManager.MakeParm(ref oDs, "RULE_OVERRIDEN", CEnumerator.DBManager.DataTypes.STRING, sOverridenVal, CEnumerator.DBManager.DBOperators.Equals);
                                    CSQLManager.MakeParm(ref oDs, "OVERRIDDEN_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                                    CSQLManager.MakeParm(ref oDs, "OVERRIDDEN_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Milli, true), CEnumerator.DBManager.DBOperators.Equals);
                                    oStrArr2 = new List<string>();
                                    oStrArr2.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs));
                                    oStrArr2.Add(iTaskID.ToString());
                                    oStrArr2.Add(oDrRuleInfo[0]["RULE_ID"].ToString());
                                    // This second update uses the same template, task and rule as
                                    // the row's first update and is queued after it. It therefore
                                    // runs second, and the stored values it restores replace any
                                    // new values the row gave for those same columns.
                                    oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 1023, oStrArr2));
                                }
                            }
                        }
                    }
                    #endregion
                    #endregion
                    
                    // Any non-empty early, late, plan or forecast date in a row marks the task for
                    // schedule correction after all writes.
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["EARLY_FINISH_DATE"].ToString().Length > 0 ||
                        oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["LATE_FINISH_DATE"].ToString().Length > 0 ||
                        oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["PLAN_FINISH_DATE"].ToString().Length > 0 ||
                        oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["FORECAST_FINISH_DATE"].ToString().Length > 0)
                    {
                        bIsRecalcRequired = true;
                    }
                }
                #endregion

                #region ActAndForecastDate
                // This filter excludes only nulls, so rows whose actual date is an empty string
                // still trigger the two task-level statements.
                if (oDsInput.Tables["INPUT_RULE_UPDATE"].Select("ACT_FINISH_DATE IS NOT NULL").Length > 0)
                {
                    oStrArr = new List<string>();
                    oStrArr.Add(iTaskID.ToString());
                    // Both task-level statements share one argument list holding only the task id.
                    // They are queued after every rule update so they see the new rule values.
                    oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 1197, oStrArr));
                    oStrArrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 1213, oStrArr));
                }
                // Statements run one by one in queued order. The first one that does not return
                // Successful stops the loop with message 26, and the remaining ones are not run.
                for (int iLoop = 0; iLoop < oStrArrSql.Count; iLoop++)
                {
                    if (oDBMngr.ExecuteSQL(oStrArrSql[iLoop]) != ReturnCode.Successful)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBManager, 26), string.Empty, -1, -1, string.Empty, 1);
                        return eReturnCode;
                    }
                }
                // For MilestonePeriod1 tasks, every row with a non-blank actual date, a positive
                // rule id and a type other than Rule gets a sub rule created at that date. These
                // are the rows whose actual date was kept out of the update above.
                if (iTaskValueType == (int)CEnumerator.ProgressManagement.TaskValueType.MilestonePeriod1)
                {
                    for (int iUpdateRow = 0; iUpdateRow < oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Count; iUpdateRow++)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iUpdateRow]["RULE_ID"].ToString(), out iRuleId);
                        if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iUpdateRow]["ACT_FINISH_DATE"].ToString().Trim().Length > 0 && iRuleId > 0)
                        {
                            if (!oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iUpdateRow]["RULE_TYPE"].ToString().Equals(((int)CEnumerator.ProgressManagement.TaskRuleType.Rule).ToString()))
                            {
                                // Convert.ToDateTime throws on text it cannot parse, which ends in
                                // the catch block. A Failure from CreateTaskSubRule returns with
                                // no message added here.
                                if (CreateTaskSubRule(iTaskID, iRuleId, Convert.ToDateTime(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iUpdateRow]["ACT_FINISH_DATE"].ToString()), true) == ReturnCode.Failure)
                                {
                                    return eReturnCode;
                                }
                            }
                        }
                    }
                }

            #endregion

                // A separate instance sharing moBaton runs the progress calculation.
                oWorkBreakdownStructure = new CWorkBreakdownStructure(ref moBaton);
                if (!bIsSingleRuleAllFilterPassed)
                {
                    #region ProcessChangesTables
                    // Schedule correction needs the task's WBS_ID, read here with its return value
                    // unchecked, so iWbsId stays -1 if the read does not set it.
                    if (bIsRecalcRequired)
                    {
                        oDsParms = new DataSet();
                        CSQLManager.MakeParm(ref oDsParms, "TASK_ID", CEnumerator.DBManager.DataTypes.INT32, iTaskID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        oDBMngr.GetFieldValue("WBS_DETAILS", "WBS_ID", ref iWbsId, oDsParms);
                        AutoCorrectSchedules(iWbsId, iTaskID);
                    }
                    // Percentage progress is recalculated after all rule writes, the task-level
                    // statements and sub-rule creation, and only when the batch is not
                    // custom-property-only.
                    if (oWorkBreakdownStructure.CalculatePercentageProgress(iTaskID, false) == ReturnCode.Failure)
                    {
                        return eReturnCode;
                    }
                    #endregion
                }
                // Reforecasting uses the actual date that was stored before this batch ran, which
                // was captured in the weighted-rule step. An iCreateRuleId of -1 or 0 skips it.
                if (iCreateRuleId > 0)
                {
                    if (ReforecastTaskRule(iTaskID, iCreateRuleId, sCurrActFinishDate) == ReturnCode.Failure)
                    {
                        return eReturnCode;
                    }

                }
                /// <summary>
                /// Saving the task rule CP's
                /// </summary>
                // To skip Custom Property Update for rules
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_TASK_RULE_CUSTOM_PROPERTY") && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_TASK_RULE_CUSTOM_PROPERTY"].ToString().Equals("1")))
                {
                    bSkipCustomPropertyValidation = true;
                }

                if (!bSkipCustomPropertyValidation)
                {
                    oStrArr = new List<string>();
                    oStrArr.Add(iTaskID.ToString());
                    // Reads the task-level setting VALIDATE_CUST_PROPERTY_ONLY_ON_RULE_CLOSURE. If
                    // no result table comes back, message 515 is queued and Failure is returned.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WrenchIPS, 366, oStrArr);
                    oDsInfo = oDBMngr.GetData(sSQL, false);

                    if (oDsInfo == null || oDsInfo.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchIPS, 515), string.Empty, -1, -1, string.Empty, 1);
                        return eReturnCode;
                    }
                    // If the setting does not parse, iValidateCustomProp stays -1, and mandatory
                    // custom properties are then always checked.
                    int.TryParse(oDsInfo.Tables[0].Rows[0]["VALIDATE_CUST_PROPERTY_ONLY_ON_RULE_CLOSURE"].ToString(), out iValidateCustomProp);

                    for (int iRuleCP = 0; iRuleCP < oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Count; iRuleCP++)
                    {
                        // The rule type comes from the input row when given; otherwise it is read
                        // from WBS_TASK_RULES. A blank RULE_TYPE therefore costs one extra query
                        // per row.
                        int.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRuleCP]["RULE_ID"].ToString(), out iRuleId);
                        if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRuleCP]["RULE_TYPE"].ToString().Length > 0)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRuleCP]["RULE_TYPE"].ToString(), out iRuleType);
                        }
                        else
                        {
                            oDsParms = new DataSet();
                            CSQLManager.MakeParm(ref oDsParms, "TASK_ID", CEnumerator.DBManager.DataTypes.INT32, iTaskID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oDsParms, "RULE_ID", CEnumerator.DBManager.DataTypes.INT32, iRuleId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            oDBMngr.GetFieldValue("WBS_TASK_RULES", "RULE_TYPE", ref iRuleType, oDsParms);
                        }

                        // Custom properties are saved only for rules of type Rule or Default.
                        // Other types skip this block even when property rows exist for them.
                        if (iRuleType == (int)CEnumerator.ProgressManagement.TaskRuleType.Rule || iRuleType == (int)CEnumerator.ProgressManagement.TaskRuleType.Default)
                        {
                            // When the setting is on and a rule has no actual date, the mandatory
                            // check is skipped. The flag is worked out again for each rule in
                            // this loop.
                            bHasManCustPropMissing = false;
                            if (iValidateCustomProp == 1 && oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRuleCP]["ACT_FINISH_DATE"].ToString().Length == 0)
                            {
                                bHasManCustPropMissing = true;
                            }

                            // DataTableCollection's indexer returns null for a missing table, so
                            // batches with no TASK_RULE_CUSTOM_PROPERTY table skip saving.
                            // Field<int> requires OBJECT_TYPE and OBJECT_ID to be int columns.
                            if (oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"] != null && oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"].Rows.Count > 0)
                            {
                                if (oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"].AsEnumerable().Any(row => (int)CEnumerator.Objects.TASK_RULE == row.Field<int>("OBJECT_TYPE") &&
                                                         row.Field<int>("OBJECT_ID") == iRuleId))
                                {

                                    #region SaveCustomProperties
                                    // A new CCustomProperties supplies an empty input schema. At
                                    // least two tables are required, and INPUT_MAIN and
                                    // INPUT_PROPERTIES are filled below. Otherwise message 51 is
                                    // queued.
                                    oCustomProperties = new CCustomProperties(ref moBaton);
                                    oDs = new DataSet();
                                    oDsUpdateTaskRuleCustomProp = new DataSet();
                                    oDs = oCustomProperties.GetSchemaSaveCustomProperties();

                                    if (oDs == null || oDs.Tables.Count < 2)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomProperties, 51), string.Empty, -1, -1, string.Empty, 1);
                                        return eReturnCode;
                                    }

                                    //Action Command to perform
                                    if (!oDs.Tables["INPUT_PROPERTIES"].Columns.Contains("SKIP_MANDATORY_CHECK"))
                                    {
                                        DataColumn dataColumn = new DataColumn();
                                        dataColumn = new DataColumn("SKIP_MANDATORY_CHECK", typeof(int));
                                        if (bHasManCustPropMissing)
                                            dataColumn.DefaultValue = 1;
                                        else
                                            dataColumn.DefaultValue = 0;

                                        oDs.Tables["INPUT_PROPERTIES"].Columns.Add(dataColumn);
                                    }
                                    // Only this rule's property rows are copied. The Any check
                                    // above ensures CopyToDataTable gets at least one row.
                                    oDsUpdateTaskRuleCustomProp.Merge(oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"].AsEnumerable().Where(row => row.Field<int>("OBJECT_TYPE") == (int)CEnumerator.Objects.TASK_RULE &&
                                                         row.Field<int>("OBJECT_ID") == iRuleId).CopyToDataTable());


                                    oDsParms = new DataSet();
                                    CSQLManager.MakeParm(ref oDsParms, "TASK_ID", CEnumerator.DBManager.DataTypes.INT32, iTaskID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    CSQLManager.MakeParm(ref oDsParms, "RULE_ID", CEnumerator.DBManager.DataTypes.INT32, iRuleId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    // The properties are stored against WBS_TASK_RULE_ID rather
                                    // than the input RULE_ID, so this lookup must succeed. If it
                                    // does not, message 3 with the argument "Task" is queued.
                                    if (oDBMngr.GetFieldValue("WBS_TASK_RULES", "WBS_TASK_RULE_ID", ref iWbsTaskRuleID, oDsParms) != ReturnCode.Successful)
                                    {
                                        oStrArr = new List<string>();
                                        oStrArr.Add("Task");
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchIPS, 3, oStrArr), string.Empty, -1, -1, string.Empty, 1);
                                        return eReturnCode;
                                    }


                                    oDr = null;
                                    // One header row per rule: the caller's PROCESS_ID, the rule's
                                    // WBS_TASK_RULE_ID, the TASK_RULE object type and revision 0.
                                    oDr = oDs.Tables["INPUT_MAIN"].NewRow();
                                    oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                                    oDr["OBJECT_ID"] = iWbsTaskRuleID;
                                    oDr["OBJECT_TYPE"] = (int)CEnumerator.Objects.TASK_RULE; //44
                                    oDr["OBJECT_REV_NO"] = 0;
                                    oDs.Tables["INPUT_MAIN"].Rows.Add(oDr);
                                    // Only PROCESS_ID, CHAR_FIELD, CHAR_VALUE and LOV_ID are
                                    // projected from the input rows. The DataView projection keeps
                                    // duplicate rows because distinct is false.
                                    oDs.Tables["INPUT_PROPERTIES"].Merge(new DataView(oDsUpdateTaskRuleCustomProp.Tables[0]).ToTable(false, new string[] { "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID" }));
                                    // AcceptChanges marks every row in the schema DataSet as
                                    // Unchanged before it is handed to SaveCustomProperties.
                                    oDs.AcceptChanges();

                                    // Each rule is saved separately. A failure for one rule stops
                                    // the loop with message 51, while rules saved earlier in this
                                    // loop stay saved.
                                    if (oCustomProperties.SaveCustomProperties(ref oDs) == ReturnCode.Failure)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomProperties, 51), string.Empty, -1, -1, string.Empty, 1);
                                        return eReturnCode;
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                }

                // Reached only after all steps have succeeded; this is the one place the result
                // becomes Successful.
                eReturnCode = ReturnCode.Successful;
            }
            catch (Exception oEx)
            {
                // Any exception, including a missing input column or an unparsable date, is
                // reported as message 1 with the exception text, and the method returns Failure.
                oStrArr = new List<string>();
                oStrArr.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchIPS, 1,
                    oStrArr), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                // Exit diagnosis runs on every path. The locals are then cleared, so nothing here
                // outlives the call except moBaton and the database changes.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicExitDiagnosis);
                oDiag = null;
                oDBMngr = null;
                oDs = null;
                oDsParms = null;
                oStrArrSql = null;
                oStrArr2 = null;
                oStrArr = null;
                oWorkBreakdownStructure = null;
                oTools = null;
            }
            return eReturnCode;
        }
        #endregion
    }
}
