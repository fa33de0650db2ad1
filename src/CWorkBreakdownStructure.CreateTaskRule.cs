/*
 * Attaches a batch of rules and milestones to one task. It checks the input, then reads the task's
 * revision, progress type and GENO_KEY from WBS_DETAILS. It queues one WBS_TASK_RULES statement
 * per input row, followed by attribute, custom and LOV detail rows copied from existing rule
 * definitions, and runs them in that order. Unless every row is AutoManual, it then refreshes rule
 * sets, schedules, overrides and percentage progress, and finally saves custom properties per row.
 * The INPUT_RULE_CREATE table is edited in place as the work proceeds: new WBS_TASK_RULE_ID
 * values, generated RULE_IDs, descriptions and filled actual dates. Later steps read those values
 * back, so the order of the steps matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Data;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns FAILURE from every early exit, NO_DATA when INPUT_RULE_CREATE has no rows after
        /// the validation helpers run, and SUCCEDED only after all steps complete. Problems are
        /// reported by adding messages to moBaton, which this method shares with every helper
        /// object it creates.
        /// </summary>
        public CEnumerator.ReturnCode CreateTaskRule(DataSet oDsInput)
        {
            #region variable_declaration...
            // Built on the shared moBaton, and paired with the Exit call in the finally block so
            // every path records both entry and exit.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CProjects oPrj;
            CTools oTools;
            DataSet oDsCondition = null;
            DataSet oDsRTText = null;
            DataSet oDsOutput = null;
            DataSet oDsRuleSet = null;
            DataSet oDsTaskIdReCalc = null;
            DataSet oDsActRule = null;
            DataSet oDsCustomProp = null;
            DataSet oDsCustomPropCopy = null;
            CCustomProperties oCustomProp = null;
            DataRow[] m_oDrCreate = null;
            DataRow[] m_oDrWBSIds = null;
            List<string> m_oLoSQL = null;
            List<string> loRuleIds = null;
            List<string> loStatements = null;
            string msRuleID = string.Empty;
            string msQuery = string.Empty;
            string msRuleText = string.Empty;
            string msRuleTextInternal = string.Empty;
            // Parent rule id for the current milestone row. It is -1 when PARENT_RULE_ID is empty,
            // and 0 when the text does not parse.
            int mnParent = -1;
            int mnTaskId = -1;
            int mnTaskRevNo = -1;
            int mnGenKey = -1;
            int mnWBSKey = -1;
            int mnSeqNo = 0;
            int mnCreatedRuleId = -1;
            int mnProgressType = -1;
            int mnTaskRuleId;
            bool mbPropertySubValidation = false;
            int mnWBSId = -1;
            // Stays -1 unless a physical-progression task reads
            // UPDATE_RULE_ACTUAL_DATE_AS_FORECAST from the database. Only the value 1 makes actual
            // finish dates stand in for forecast finish dates.
            int mnActualAsForecast = -1;
            // Key used to match a row against OBJECT_ID in TASK_RULE_CUSTOM_PROPERTY. It holds
            // RULE_ID for Rule rows and SL_NO for Milestone rows.
            int mnSkipSlNoNum = -1;
            int mnValidateOnClosure = -1;
            // Set to 1 only by the SKIP_TASK_RULE_CUSTOM_PROPERTY flag in INPUT_MAIN. That value
            // skips the whole custom-property phase.
            int mnSkipOnAutoManualTaskCreation = -1;
            bool mbAutoManual = false;
            List<string> loErMsgs = null;
            #endregion

            // Starts as FAILURE so every plain "return retVal" before the end reports failure
            // without setting anything.
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.FAILURE;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // At least two tables are required. Tables are looked up by name afterwards
                // (INPUT_MAIN, INPUT_RULE_CREATE, PROCESS_DETAILS, TASK_RULE_CUSTOM_PROPERTY), so
                // the names matter more than the count.
                if (oDsInput == null || oDsInput.Tables.Count < 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 2));
                    return retVal;
                }

                // Read before validation so the id is available to every later step. A non-numeric
                // TASK_ID leaves mnTaskId at 0, because TryParse writes 0 on failure and replaces
                // the -1 default.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out mnTaskId);
                if (ValidateDataCreateTaskRule(oDsInput) != CEnumerator.ReturnCode.SUCCEDED)
                    return retVal;

                // Only an explicit FAILURE stops the method here. Any other return code from
                // FindParentRule lets processing go on.
                if (FindParentRule(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                    return retVal;

                // The batch counts as AutoManual only when every row carries that PURPOSE. For
                // example, 3 of 3 such rows gives 3 == 3 and sets the flag, while 2 of 3 leaves it
                // false. An empty table also compares 0 == 0, but then the row-count check below
                // yields NO_DATA.
                if (oDsInput.Tables["INPUT_RULE_CREATE"].Columns.Contains("PURPOSE"))
                {
                    if (oDsInput.Tables["INPUT_RULE_CREATE"].Select("PURPOSE = " + ((int)CEnumerator.TaskPurpose.AutoManual).ToString()).Length == oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count)
                        mbAutoManual = true;
                }

                // AutoManual batches skip this check and also skip ValidateCreateTaskRule and the
                // whole progression block further down.
                if (!mbAutoManual && NeedAutoManualTaskRule(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                    return retVal;

                // Rows are counted again after the helper calls, and everything that writes to the
                // database sits inside this branch.
                if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count > 0)
                {
                    if (!mbAutoManual && ValidateCreateTaskRule(oDsInput) != CEnumerator.ReturnCode.SUCCEDED)
                        return retVal;

                    oDBManager = new CDBManager(ref moBaton);
                    oTools = new CTools(ref moBaton);

                    CSQLManager.MakeParm(ref oDsCondition, "TASK_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    // The task revision read here is stamped as TASK_REV_NO on every row written
                    // by this method: rules, attributes, custom values, LOV values and rule sets.
                    if (oDBManager.GetFieldValue<int>("WBS_DETAILS", "TASK_REVNO", ref mnTaskRevNo, oDsCondition) != CEnumerator.ReturnCode.SUCCEDED)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 515));
                        return retVal;
                    }

                    CSQLManager.MakeParm(ref oDsCondition, "TASK_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    // The progress type chooses how PLANNED_VALUE is filled, whether
                    // ACT_FINISH_DATE is written directly, whether sub-rules are created and
                    // whether the actual-as-forecast flag is read.
                    if (oDBManager.GetFieldValue<int>("WBS_DETAILS", "PROGRESS_VALUE_TYPE", ref mnProgressType, oDsCondition) != CEnumerator.ReturnCode.SUCCEDED)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 515));
                        return retVal;
                    }

                    // Only Rule-type rows refer to existing rule definitions, so only their ids
                    // are gathered. Other row types receive freshly generated rule ids inside the
                    // main loop.
                    m_oDrCreate = oDsInput.Tables["INPUT_RULE_CREATE"].Select("RULE_TYPE =" + ((int)CEnumerator.TaskRuleType.Rule).ToString());
                    for (int i = 0; i < m_oDrCreate.Length; i++)
                    {
                        // Non-numeric RULE_IDs are skipped rather than failing. For example,
                        // values "12", "x" and "15" produce the list "12,15", which fills the
                        // single parameter of the definition queries.
                        if (!int.TryParse(m_oDrCreate[i]["RULE_ID"].ToString(), out int mnRuleIdValue))
                            continue;

                        if (msRuleID.Length == 0)
                            msRuleID = mnRuleIdValue.ToString();
                        else
                            msRuleID = msRuleID + "," + mnRuleIdValue.ToString();
                    }

                    #region Handle Existing Rule...
                    // With no usable Rule ids, oDsRTText stays null, and the rule-text lookup and
                    // all three detail-copy sections below are skipped.
                    if (msRuleID.Length > 0)
                    {
                        // All four queries go to the database as one list. Their result tables
                        // come back in the same order and are renamed by position just below.
                        m_oLoSQL = new List<string>();
                        List<string> moLstDeleteExistRuleParams = new List<string>();
                        moLstDeleteExistRuleParams.Add(msRuleID);

                        // existing rule text.
                        m_oLoSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 58, moLstDeleteExistRuleParams));
                        // existing rule attributes.
                        m_oLoSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 56, moLstDeleteExistRuleParams));
                        // existing task rule custom values
                        m_oLoSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Task, 185, moLstDeleteExistRuleParams));
                        // existing custom lov values.
                        m_oLoSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Task, 186, moLstDeleteExistRuleParams));

                        // The boolean argument is passed unchanged to GetData for each of its
                        // queries in this method.
                        oDsRTText = oDBManager.GetData(m_oLoSQL, false);
                        if (oDsRTText == null || oDsRTText.Tables.Count < 2)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Database, 26));
                            return retVal;
                        }

                        // The names given here are how the rule-text lookup and the three save
                        // sections find their data, so they must follow the order in which the
                        // queries were added.
                        oDsRTText.Tables[0].TableName = "RULE_TEXT_INFO";
                        oDsRTText.Tables[1].TableName = "RULE_ATTRIBUTE_INFO";
                        oDsRTText.Tables[2].TableName = "RULE_CUSTOM_ATTRIBUTE_INFO";
                        oDsRTText.Tables[3].TableName = "RULE_CUSTOM_LOV_ATTRIBUTE_INFO";
                    }
                    #endregion
                    // Project-level id source, used to create new rule ids for rows that are not
                    // of Rule type.
                    oPrj = new CProjects(ref moBaton);
                    loRuleIds = new List<string>();

                    // A fresh DataSet ensures the GENO_KEY lookup filters on TASK_ID alone.
                    oDsCondition = new DataSet();
                    CSQLManager.MakeParm(ref oDsCondition, "TASK_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    // The GENO_KEY is needed later for the DP_LEVEL_TASK flag lookup and for the
                    // activity-level custom-property query.
                    if (oDBManager.GetFieldValue<int>("WBS_DETAILS", "GENO_KEY", ref mnGenKey, oDsCondition) != CEnumerator.ReturnCode.SUCCEDED)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 515));
                        return retVal;
                    }

                    // Update actual date as forecast...
                    List<string> loUpdateRuleDatefilters = new List<string>();
                    DataSet oDsActualDateUpdateSnapShot = new DataSet();
                    bool isOverrideExists = false;
                    // The actual-as-forecast setting is consulted only for physical-progression
                    // tasks. For all other tasks mnActualAsForecast stays -1.
                    if (mnProgressType == (int)CEnumerator.ProgressType.PHYSICAL_PROGRESSION)
                    {
                        oDsActualDateUpdateSnapShot = new DataSet();
                        loUpdateRuleDatefilters.Add(mnTaskId.ToString());
                        // FilterFields narrows the task query to the single column read below. An
                        // empty result leaves the flag at -1.
                        oDsActualDateUpdateSnapShot = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 5, loUpdateRuleDatefilters), "UPDATE_RULE_ACTUAL_DATE_AS_FORECAST"), false);
                        if (oDsActualDateUpdateSnapShot != null && oDsActualDateUpdateSnapShot.Tables.Count > 0 && oDsActualDateUpdateSnapShot.Tables[0].Rows.Count > 0)
                            Int32.TryParse(oDsActualDateUpdateSnapShot.Tables[0].Rows[0]["UPDATE_RULE_ACTUAL_DATE_AS_FORECAST"].ToString(), out mnActualAsForecast);
                    }


                    // The column is added when missing so each row can record the id generated for
                    // it. The custom-property phase later uses that id as OBJECT_ID.
                    if (!oDsInput.Tables["INPUT_RULE_CREATE"].Columns.Contains("WBS_TASK_RULE_ID"))
                        oDsInput.Tables["INPUT_RULE_CREATE"].Columns.Add("WBS_TASK_RULE_ID", typeof(int));

                    // Captured only for a single-row batch and before the loop, so it holds the
                    // caller's value rather than a date filled in below. A multi-row batch leaves
                    // it empty, and CalculatePercentageProgress then receives an empty string.
                    string isCriticalityPoint = string.Empty;
                    if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count == 1)
                        isCriticalityPoint = oDsInput.Tables["INPUT_RULE_CREATE"].Rows[0]["ACT_FINISH_DATE"].ToString();

                    // This loop queues one statement per row and rewrites the row. It writes
                    // nothing to the database itself, beyond generating ids and running lookups.
                    for (int i = 0; i < oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count; i++)
                    {
                        #region Rule Text.
                        // Cleared on each pass so a row with no matching definition gets empty
                        // text instead of the previous row's text.
                        msRuleText = string.Empty;
                        msRuleTextInternal = string.Empty;
                        #endregion

                        #region Rule Text
                        // The lookup runs only when the row has a RULE_ID and definitions were
                        // loaded. int.Parse throws on a non-numeric id, which sends control to the
                        // catch block.
                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_ID"].ToString().Length > 0 && oDsRTText != null && oDsRTText.Tables.Count > 0 && oDsRTText.Tables[0].Rows.Count > 0)
                        {
                            m_oDrWBSIds = oDsRTText.Tables["RULE_TEXT_INFO"].Select("RULE_ID = " + int.Parse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_ID"].ToString()));
                            if (m_oDrWBSIds.Length > 0)
                            {
                                // The first matching definition supplies the rule text, the
                                // internal text and the row's description. Any description given
                                // by the caller is overwritten.
                                msRuleText = m_oDrWBSIds[0]["RULE_TEXT"].ToString();
                                msRuleTextInternal = m_oDrWBSIds[0]["RULE_TEXT_INTERNAL"].ToString();
                                oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_DESCRIPTION"] = m_oDrWBSIds[0]["RULE_DESCRIPTION"].ToString();
                            }
                        }

                        #endregion

                        // Applies only to Milestone rows that still lack a description after the
                        // definition lookup.
                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_DESCRIPTION"].ToString().Length <= 0 && oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_TYPE"].ToString().Equals(((int)CEnumerator.TaskRuleType.Milestone).ToString()))
                        {
                            string msRuleDescription = string.Empty;
                            if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["PARENT_RULE_ID"].ToString().Length == 0)
                                mnParent = -1;
                            else
                                Int32.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["PARENT_RULE_ID"].ToString(), out mnParent);

                            // The generated description is applied only when ManageRuleDescription
                            // succeeds and returns non-empty text. Otherwise the description stays
                            // blank.
                            if (ManageRuleDescription(mnTaskId, ref msRuleDescription, mnParent) == CEnumerator.ReturnCode.SUCCEDED && msRuleDescription.Length > 0)
                                oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_DESCRIPTION"] = msRuleDescription;

                            // A milestone without an actual finish date gets one derived from its
                            // parent, but only when the parent id is positive.
                            if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["ACT_FINISH_DATE"].ToString().Length == 0)
                            {
                                #region Update Rule Actual Date if not available.                                
                                if (mnParent > 0)
                                {
                                    loStatements = new List<string>();
                                    loStatements.Add(mnParent.ToString());
                                    // Query 205 is keyed by the parent rule id and returns the
                                    // FORCAST_PLAN_CURRENT_DATE used below.
                                    msQuery = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 205, loStatements);
                                    oDsOutput = new DataSet();
                                    oDsOutput = oDBManager.GetData(msQuery, false);
                                    if (oDsOutput != null && oDsOutput.Tables.Count > 0 && oDsOutput.Tables[0].Rows.Count > 0)
                                    {
                                        // The earlier of the parent's forecast/plan date and the
                                        // current time is used. A later forecast is replaced by
                                        // "now", and an earlier one is kept, so the filled actual
                                        // date is never after the current time.
                                        DateTime.TryParse(oDsOutput.Tables[0].Rows[0]["FORCAST_PLAN_CURRENT_DATE"].ToString(), out DateTime mdFCASTPlanCurrentDate);
                                        DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.MILLI_SEC, false), out DateTime mdCurrentDateTime);

                                        if (mdFCASTPlanCurrentDate > mdCurrentDateTime)
                                            oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["ACT_FINISH_DATE"] = mdCurrentDateTime;
                                        else
                                            oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["ACT_FINISH_DATE"] = mdFCASTPlanCurrentDate;
                                    }
                                }
                                #endregion
                            }
                        }

                        #region Create TaskRule.
                        // WBS Incrementor
                        mnWBSId = GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.TASK_RULE_ID, 1);

                        // Each row starts a new parameter set. The MakeParm calls that follow add
                        // one column/value pair each, and GetSQL turns them into the
                        // WBS_TASK_RULES statement, with the new task-rule id taken from the WBS
                        // incrementor.
                        oDsCondition = new DataSet();
                        CSQLManager.MakeParm(ref oDsCondition, "WBS_TASK_RULE_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnWBSId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDsCondition, "TASK_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDsCondition, "TASK_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, mnTaskRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        // Rows that are not of Rule type get a new project rule id and an entry in
                        // PROCESS_DETAILS. Rule rows keep the RULE_ID that points to their
                        // existing definition.
                        if (int.Parse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_TYPE"].ToString()) != (int)CEnumerator.TaskRuleType.Rule)
                        {
                            // Kept in mnCreatedRuleId so the same id can be written back into the
                            // input row after the statement is queued.
                            mnCreatedRuleId = oPrj.GetNextId(CEnumerator.Project.Identifiers.PROJECT_RULE_ID, 1);
                            CSQLManager.MakeParm(ref oDsCondition, "RULE_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnCreatedRuleId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()), "New rule created.", CEnumerator.Objects.TASK_RULE, mnCreatedRuleId, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_DESCRIPTION"].ToString(), CEnumerator.ReturnCode.NO_DATA);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDsCondition, "RULE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }

                        // Rule text fields are empty strings when no definition matched, for
                        // example for milestones.
                        CSQLManager.MakeParm(ref oDsCondition, "RULE_DESCRIPTION", CEnumerator.DBManager.DataTypes.CHAR, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDsCondition, "RULE_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDsCondition, "RULE_TEXT", CEnumerator.DBManager.DataTypes.CHAR, msRuleText, CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDsCondition, "RULE_TEXT_INTERNAL", CEnumerator.DBManager.DataTypes.CHAR, msRuleTextInternal, CEnumerator.DBManager.DBOperators.EQUAL_TO);

                        // Top-level rows take SL_NO and the percentages from the input. Rows with
                        // a parent get the next sequence number under that parent instead.
                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["PARENT_RULE_ID"].ToString().Length == 0)
                        {
                            CSQLManager.MakeParm(ref oDsCondition, "SL_NO", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["SL_NO"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "COMPLETION_PERCENTAGE", CEnumerator.DBManager.DataTypes.MONEY, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["COMPLETION_PERCENTAGE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            // Earned-value tasks store the caller's planned value. Other tasks
                            // store COMPLETION_PERCENTAGE as PLANNED_VALUE, so a completion of 25
                            // gives a planned value of 25.
                            if (mnProgressType == (int)CEnumerator.ProgressType.EARNED_VALUE)
                            {
                                CSQLManager.MakeParm(ref oDsCondition, "PLANNED_VALUE", CEnumerator.DBManager.DataTypes.MONEY, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["PLANNED_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref oDsCondition, "PLANNED_VALUE", CEnumerator.DBManager.DataTypes.MONEY, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["COMPLETION_PERCENTAGE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            }
                        }
                        else
                        {
                            // Query 171 returns the highest existing SL_NO for this task and
                            // parent, and the new row takes the next number. A result of 4 gives
                            // 5, and no result gives 0 + 1 = 1.
                            mnSeqNo = 0;
                            List<string> loRuleSeqParams = new List<string>();
                            loStatements = new List<string>();
                            loStatements.Add(mnTaskId.ToString());
                            Int32.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["PARENT_RULE_ID"].ToString(), out int mnParentRuleId);
                            loStatements.Add(mnParentRuleId.ToString());
                            oDsTaskIdReCalc = new DataSet();
                            loRuleSeqParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 171, loStatements));
                            oDsTaskIdReCalc = oDBManager.GetData(loRuleSeqParams, false);
                            if (oDsTaskIdReCalc != null && oDsTaskIdReCalc.Tables.Count > 0 && oDsTaskIdReCalc.Tables[0].Rows.Count > 0)
                                Int32.TryParse(oDsTaskIdReCalc.Tables[0].Rows[0]["SL_NO"].ToString(), out mnSeqNo);

                            mnSeqNo++;
                            CSQLManager.MakeParm(ref oDsCondition, "SL_NO", CEnumerator.DBManager.DataTypes.NUMBER, mnSeqNo.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }

                        // With the flag at 1 and a non-blank actual finish date, that date is also
                        // stored as the forecast finish. Otherwise the forecast comes from the
                        // row's own FORECAST_FINISH_DATE.
                        if (mnActualAsForecast == 1 && oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["ACT_FINISH_DATE"].ToString().Trim().Length > 0)
                            CSQLManager.MakeParm(ref oDsCondition, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["ACT_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        else
                            CSQLManager.MakeParm(ref oDsCondition, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["FORECAST_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                        CSQLManager.MakeParm(ref oDsCondition, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                        // The actual finish date is stored here for all non-earned-value rows and
                        // for milestones. Earned-value rules of other types get their actual date
                        // through CreateTaskSubRule after the rows are saved.
                        if (mnProgressType != (int)CEnumerator.ProgressType.EARNED_VALUE || oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_TYPE"].ToString().Equals(((int)CEnumerator.TaskRuleType.Milestone).ToString()))
                            CSQLManager.MakeParm(ref oDsCondition, "ACT_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["ACT_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                        CSQLManager.MakeParm(ref oDsCondition, "SCHEDULE_CODE", CEnumerator.DBManager.DataTypes.CHAR, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["SCHEDULE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDsCondition, "EARNED_VALUE", CEnumerator.DBManager.DataTypes.MONEY, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["EARNED_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        // PARENT_RULE_ID is recorded only for milestones that have a parent.
                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_TYPE"].ToString().Equals(((int)CEnumerator.TaskRuleType.Milestone).ToString()) && oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["PARENT_RULE_ID"].ToString().Length > 0)
                            CSQLManager.MakeParm(ref oDsCondition, "PARENT_RULE_ID", CEnumerator.DBManager.DataTypes.MONEY, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["PARENT_RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                        CSQLManager.MakeParm(ref oDsCondition, "FORECASTED_VALUE", CEnumerator.DBManager.DataTypes.MONEY, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["FORECASTED_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDsCondition, "CUST_PLANNED_VALUE", CEnumerator.DBManager.DataTypes.MONEY, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["CUST_PLANNED_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                        CSQLManager.MakeParm(ref oDsCondition, "REMARKS", CEnumerator.DBManager.DataTypes.CHAR, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);


                        // Early and late finish dates are added only when supplied, so blank
                        // values are never sent as parameters.
                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["EARLY_FINISH_DATE"].ToString().Length > 0)
                            CSQLManager.MakeParm(ref oDsCondition, "EARLY_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["EARLY_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["LATE_FINISH_DATE"].ToString().Length > 0)
                            CSQLManager.MakeParm(ref oDsCondition, "LATE_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["LATE_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                        // CREATED_ON comes from the tools date with millisecond accuracy, and
                        // CREATED_BY from the login on the shared baton.
                        CSQLManager.MakeParm(ref oDsCondition, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.MILLI_SEC, true), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oDsCondition, "CREATED_BY", CEnumerator.DBManager.DataTypes.CHAR, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL_TO);

                        // A blank or whitespace-only previous actual value is left out of the
                        // statement.
                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["PREVIOUS_ACTUAL_VALUE"].ToString().Trim().Length > 0)
                            CSQLManager.MakeParm(ref oDsCondition, "PREVIOUS_ACTUAL_VALUE", CEnumerator.DBManager.DataTypes.MONEY, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["PREVIOUS_ACTUAL_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                        // The statement is only queued at this point. Execution happens after the
                        // detail rows have been added to the same list.
                        loRuleIds.Add(CSQLManager.GetSQL("WBS_TASK_RULES", oDsCondition));
                        // These write-backs are read later. The EV sub-rule step reads RULE_ID,
                        // and the custom-property step reads WBS_TASK_RULE_ID.
                        oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["WBS_TASK_RULE_ID"] = mnWBSId;
                        if (int.Parse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_TYPE"].ToString()) != (int)CEnumerator.TaskRuleType.Rule)
                            oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_ID"] = mnCreatedRuleId;

                        // Any explicitly supplied early, late, plan or forecast finish date on any
                        // row marks the batch for AutoCorrectSchedules after the database updates.
                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["EARLY_FINISH_DATE"].ToString().Length > 0
                            || oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["LATE_FINISH_DATE"].ToString().Length > 0
                            || oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["PLAN_FINISH_DATE"].ToString().Length > 0
                            || oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["FORECAST_FINISH_DATE"].ToString().Length > 0)
                            isOverrideExists = true;

                        #endregion
                    }

                    #region Save to related tables.
                    // Save Attributes (Task Rule Group).
                    if (oDsRTText != null && oDsRTText.Tables.Count > 0 && oDsRTText.Tables.Contains("RULE_ATTRIBUTE_INFO") && oDsRTText.Tables["RULE_ATTRIBUTE_INFO"].Rows.Count > 0)
                    {
                        // One detail row per attribute returned for the loaded definitions,
                        // restamped with this task and revision. These rows follow the definition
                        // rows returned by the query, not the input rows.
                        for (int i = 0; i < oDsRTText.Tables["RULE_ATTRIBUTE_INFO"].Rows.Count; i++)
                        {
                            oDsCondition = new DataSet();
                            CSQLManager.MakeParm(ref oDsCondition, "TASK_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "RULE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsRTText.Tables["RULE_ATTRIBUTE_INFO"].Rows[i]["RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "TASK_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, mnTaskRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "ATTRIBUTE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsRTText.Tables["RULE_ATTRIBUTE_INFO"].Rows[i]["ATTRIBUTE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "ATTRIBUTE_VALUE", CEnumerator.DBManager.DataTypes.CHAR, oDsRTText.Tables["RULE_ATTRIBUTE_INFO"].Rows[i]["ATTRIBUTE_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            loRuleIds.Add(CSQLManager.GetSQL("WBS_TASK_RULES_DTL", oDsCondition));
                        }
                    }

                    // Save Custom Property Instance Table.
                    if (oDsRTText != null && oDsRTText.Tables.Count > 0 && oDsRTText.Tables.Contains("RULE_CUSTOM_ATTRIBUTE_INFO") && oDsRTText.Tables["RULE_CUSTOM_ATTRIBUTE_INFO"].Rows.Count > 0)
                    {
                        // Custom property values from the definitions are copied the same way,
                        // keeping their class, characteristic, object type and value.
                        for (int i = 0; i < oDsRTText.Tables["RULE_CUSTOM_ATTRIBUTE_INFO"].Rows.Count; i++)
                        {
                            oDsCondition = new DataSet();
                            CSQLManager.MakeParm(ref oDsCondition, "TASK_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "RULE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsRTText.Tables["RULE_CUSTOM_ATTRIBUTE_INFO"].Rows[i]["RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "TASK_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, mnTaskRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "CUSTOM_RULE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsRTText.Tables["RULE_CUSTOM_ATTRIBUTE_INFO"].Rows[i]["CUSTOM_RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, oDsRTText.Tables["RULE_CUSTOM_ATTRIBUTE_INFO"].Rows[i]["OBJECT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "CLASS_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsRTText.Tables["RULE_CUSTOM_ATTRIBUTE_INFO"].Rows[i]["CLASS_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "CHAR_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsRTText.Tables["RULE_CUSTOM_ATTRIBUTE_INFO"].Rows[i]["CHAR_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "CONSIDER_ALL_LOV", CEnumerator.DBManager.DataTypes.NUMBER, oDsRTText.Tables["RULE_CUSTOM_ATTRIBUTE_INFO"].Rows[i]["CONSIDER_ALL_LOV"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "VALUE", CEnumerator.DBManager.DataTypes.CHAR, oDsRTText.Tables["RULE_CUSTOM_ATTRIBUTE_INFO"].Rows[i]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            loRuleIds.Add(CSQLManager.GetSQL("WBS_TASK_RULE_CUSTOM_DTLS", oDsCondition));
                        }
                    }

                    // Save Custom LOV Property Instance Table.
                    if (oDsRTText != null && oDsRTText.Tables.Count > 0 && oDsRTText.Tables.Contains("RULE_CUSTOM_LOV_ATTRIBUTE_INFO") && oDsRTText.Tables["RULE_CUSTOM_LOV_ATTRIBUTE_INFO"].Rows.Count > 0)
                    {
                        // LOV selections for the custom rules are copied with their CUSTOM_RULE_ID
                        // and LOV_ID.
                        for (int i = 0; i < oDsRTText.Tables["RULE_CUSTOM_LOV_ATTRIBUTE_INFO"].Rows.Count; i++)
                        {
                            oDsCondition = new DataSet();
                            CSQLManager.MakeParm(ref oDsCondition, "TASK_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "RULE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsRTText.Tables["RULE_CUSTOM_LOV_ATTRIBUTE_INFO"].Rows[i]["RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "TASK_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, mnTaskRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "CUSTOM_RULE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsRTText.Tables["RULE_CUSTOM_LOV_ATTRIBUTE_INFO"].Rows[i]["CUSTOM_RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "LOV_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsRTText.Tables["RULE_CUSTOM_LOV_ATTRIBUTE_INFO"].Rows[i]["LOV_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            loRuleIds.Add(CSQLManager.GetSQL("WBS_TASK_RULE_CUSTOM_LOV_DTLS", oDsCondition));
                        }
                    }

                    if (oDBManager == null)
                        oDBManager = new CDBManager(ref moBaton);

                    if (oTools == null)
                        oTools = new CTools(ref moBaton);

                    // Statements run one at a time in queue order, with rule rows before their
                    // detail rows. The first failure returns at once, and statements already
                    // executed are not undone by this method.
                    for (int i = 0; i < loRuleIds.Count; i++)
                        if (oDBManager.ExecuteSQL(loRuleIds[i]) != CEnumerator.ReturnCode.SUCCEDED)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Database, 26));
                            return retVal;
                        }
                    #endregion
                    // Runs after the rule rows exist, so RULE_ID now holds the generated id for
                    // rows that are not of Rule type. Only non-milestone rows that have an actual
                    // date and a positive id get a sub-rule.
                    if (mnProgressType == (int)CEnumerator.ProgressType.EARNED_VALUE)
                    {
                        for (int i = 0; i < oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count; i++)
                        {
                            Int32.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_ID"].ToString(), out mnCreatedRuleId);
                            if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["ACT_FINISH_DATE"].ToString().Trim().Length > 0 && mnCreatedRuleId > 0)
                            {
                                // Convert.ToDateTime parses the stored text, and a FAILURE from
                                // CreateTaskSubRule ends the method.
                                if (!oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_TYPE"].ToString().Equals(((int)CEnumerator.TaskRuleType.Milestone).ToString())
                                    && CreateTaskSubRule(mnTaskId, mnCreatedRuleId, Convert.ToDateTime(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["ACT_FINISH_DATE"].ToString()), true) == CEnumerator.ReturnCode.FAILURE)
                                    return retVal;
                            }
                        }
                    }

                    // Everything in this block, from rule sets to percentage progress, is skipped
                    // for a batch made up entirely of AutoManual rows.
                    if (!mbAutoManual)
                    {
                        #region Case level task progression via other method.
                        // Query 61 lists the task's rule sets. The list of rule statements was
                        // already executed, so it is replaced with a new batch.
                        loStatements = new List<string>();
                        loStatements.Add(mnTaskId.ToString());
                        loRuleIds = new List<string>();
                        loRuleIds.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 61, loStatements));
                        oDsRuleSet = oDBManager.GetData(loRuleIds, false);
                        // A missing result is an error, but a table with zero rows is accepted and
                        // simply queues no rule-set statements.
                        if (oDsRuleSet == null || oDsRuleSet.Tables.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Database, 26));
                            return retVal;
                        }

                        loRuleIds = new List<string>();
                        for (int i = 0; i < oDsRuleSet.Tables[0].Rows.Count; i++)
                        {
                            oDsCondition = new DataSet();
                            CSQLManager.MakeParm(ref oDsCondition, "TASK_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsRuleSet.Tables[0].Rows[i]["RULE_SET_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oDsCondition, "TASK_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, mnTaskRevNo.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            loRuleIds.Add(CSQLManager.GetSQL("WBS_TASK_RULE_SET", oDsCondition));
                        }

                        // The first rule set's PROGRESS_VALUE_TYPE replaces the value read from
                        // WBS_DETAILS, and is paired with that set's type to build the first
                        // parameter of query 1094.
                        if (oDsRuleSet != null && oDsRuleSet.Tables.Count > 0 && oDsRuleSet.Tables[0].Rows.Count > 0 && oDsRuleSet.Tables[0].Columns.Contains("PROGRESS_VALUE_TYPE"))
                        {
                            int mnRuleSetTypeTemp = 0;
                            Int32.TryParse(oDsRuleSet.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out mnProgressType);
                            Int32.TryParse(oDsRuleSet.Tables[0].Rows[0]["RULE_SET_TYPE"].ToString(), out mnRuleSetTypeTemp);
                            loStatements = new List<string>();
                            // Mapping as written: a MANUAL set sends "3" when the type is 3 and
                            // "0" otherwise, and any other set type sends "2" when the type is 2
                            // and "1" otherwise. For example, a MANUAL set with type 2 sends "0".
                            if (mnRuleSetTypeTemp == (int)CEnumerator.TaskRulesSetType.MANUAL)
                            {
                                if (mnProgressType == 3)
                                    loStatements.Add("3");
                                else
                                    loStatements.Add("0");
                            }
                            else
                            {
                                if (mnProgressType == 2)
                                    loStatements.Add("2");
                                else
                                    loStatements.Add("1");
                            }
                            loStatements.Add(mnTaskId.ToString());
                            loRuleIds.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 1094, loStatements));
                        }

                        //Change task schedule process.
                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Select("ACT_FINISH_DATE IS NOT NULL").Length != 0)
                        {
                            // Reached when any row has a non-null ACT_FINISH_DATE, including dates
                            // filled in for milestones above. Queries 1197 and 1213 both take only
                            // the task id and join the same batch.
                            loStatements = new List<string>();
                            loStatements.Add(mnTaskId.ToString());
                            loRuleIds.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 1197, loStatements));
                            loRuleIds.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, 1213, loStatements));
                        }

                        // The rule-set, progress-type and schedule statements go to the database
                        // together through the list overload.
                        if (loRuleIds.Count > 0)
                            if (oDBManager.ExecuteSQL(loRuleIds) != CEnumerator.ReturnCode.SUCCEDED)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Database, 26));
                                return retVal;
                            }

                        //Logic to Change Dates.
                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Select("LEN(CONVERT(ACT_FINISH_DATE, 'System.String')) > 0").Length != 0 && OverrideRuleCriteria(mnTaskId, oDsInput.Tables["INPUT_RULE_CREATE"]) == CEnumerator.ReturnCode.FAILURE)
                        {
                            // OverrideRuleCriteria is called only when some row's ACT_FINISH_DATE
                            // converts to a non-empty string, because the && stops evaluation
                            // first. Its FAILURE aborts the method.
                            return retVal;
                        }

                        // Auto correction of Schedules based on the Early, Late Start, Early, Late, Plan, Forecast As They are all correlated.
                        if (isOverrideExists)
                        {
                            // Neither the WBS_ID lookup nor AutoCorrectSchedules can stop the
                            // method, since their return codes are not checked.
                            oDsCondition = new DataSet();
                            CSQLManager.MakeParm(ref oDsCondition, "TASK_ID", CEnumerator.DBManager.DataTypes.NUMBER, mnTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            oDBManager.GetFieldValue<int>("WBS_DETAILS", "WBS_ID", ref mnWBSKey, oDsCondition);
                            AutoCorrectSchedules(mnWBSKey, mnTaskId);
                        }

                        if (isCriticalityPoint.Length > 0)
                        {
                            // The single-row actual date is parsed and re-emitted in the 24-hour
                            // "yyyy/MM/dd HH:mm:ss" form before being handed to
                            // CalculatePercentageProgress.
                            isCriticalityPoint = Convert.ToDateTime(isCriticalityPoint).ToString("yyyy/MM/dd HH:mm:ss").ToString();
                        }
                        // The false argument and the criticality point are passed unchanged. An
                        // empty string reaches the call for multi-row batches and for a single row
                        // with no actual date.
                        if (CalculatePercentageProgress(mnTaskId, false, isCriticalityPoint) == CEnumerator.ReturnCode.FAILURE)
                        {
                            return retVal;
                        }
                        #endregion
                    }

                    // This flag is checked for every batch, including AutoManual ones. Only the
                    // exact text "1" skips custom properties.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_TASK_RULE_CUSTOM_PROPERTY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_TASK_RULE_CUSTOM_PROPERTY"].ToString().Equals("1"))
                    {
                        mnSkipOnAutoManualTaskCreation = 1;
                    }

                    if (mnSkipOnAutoManualTaskCreation != 1)
                    {
                        #region Custom Properties
                        oDsCondition = new DataSet();
                        CSQLManager.MakeParm(ref oDsCondition, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, mnGenKey.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        // The DP_LEVEL_TASK setting is keyed by the GENO_KEY read earlier. A
                        // failed read stops the method before any property is saved.
                        if (oDBManager.GetFieldValue<int>("DP_LEVEL_TASK", "VALIDATE_CUST_PROPERTY_ONLY_ON_RULE_CLOSURE", ref mnValidateOnClosure, oDsCondition) != CEnumerator.ReturnCode.SUCCEDED)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 515));
                            return retVal;
                        }

                        // Only Rule and Milestone rows take part. Other rule types get no custom
                        // properties here.
                        for (int i = 0; i < oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count; i++)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_TYPE"].ToString(), out int RuleType);
                            if (RuleType == (int)CEnumerator.TaskRuleType.Milestone || RuleType == (int)CEnumerator.TaskRuleType.Rule)
                            {
                                // Reset on each row. Mandatory-property checks are relaxed only
                                // when the level requires validation on closure and this row has
                                // no actual finish date yet.
                                mbPropertySubValidation = false;
                                if (mnValidateOnClosure == 1 && oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["ACT_FINISH_DATE"].ToString().Length == 0)
                                    mbPropertySubValidation = true;


                                // The matching key depends on the type. For example, a milestone
                                // with SL_NO 3 matches caller-supplied property rows whose
                                // OBJECT_ID is 3, while a Rule row matches on its original
                                // RULE_ID.
                                if (RuleType == (int)CEnumerator.TaskRuleType.Rule)
                                    Int32.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_ID"].ToString(), out mnSkipSlNoNum);
                                else if (RuleType == (int)CEnumerator.TaskRuleType.Milestone)
                                    Int32.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["SL_NO"].ToString(), out mnSkipSlNoNum);

                                // This is the id generated for this row in the main loop. Saved
                                // properties attach to this task-rule instance.
                                Int32.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["WBS_TASK_RULE_ID"].ToString(), out mnTaskRuleId);

                                // Caller-supplied properties for this row take priority. Without
                                // them, the activity-level defaults in the else branch are used.
                                bool isCustomPropertyExists = oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"] != null && oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"].Rows.Count > 0
                                   ? oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"].AsEnumerable().Any(row => (int)CEnumerator.Objects.TASK_RULE == row.Field<int>("OBJECT_TYPE")
                                                                                                && row.Field<int>("OBJECT_ID") == mnSkipSlNoNum)
                                   : false;

                                if (isCustomPropertyExists)
                                {
                                    oCustomProp = new CCustomProperties(ref moBaton);
                                    oDsCustomProp = new DataSet();
                                    oDsCustomPropCopy = new DataSet();
                                    DataRow oDsCustomPropRow;

                                    // The empty save schema comes from CCustomProperties. The
                                    // added SKIP_MANDATORY_CHECK column carries this row's
                                    // relaxation flag as a default of 1 or 0.
                                    oDsCustomProp = oCustomProp.GetSchemaSaveCustomProperties();
                                    if (!oDsCustomProp.Tables["INPUT_PROPERTIES"].Columns.Contains("SKIP_MANDATORY_CHECK"))
                                    {
                                        DataColumn oSkipCompulsoryCheck = new DataColumn();
                                        oSkipCompulsoryCheck = new DataColumn("SKIP_MANDATORY_CHECK", typeof(int));

                                        if (mbPropertySubValidation)
                                            oSkipCompulsoryCheck.DefaultValue = 1;
                                        else
                                            oSkipCompulsoryCheck.DefaultValue = 0;

                                        oDsCustomProp.Tables["INPUT_PROPERTIES"].Columns.Add(oSkipCompulsoryCheck);
                                    }


                                    if (oDsCustomProp == null
                                        && oDsCustomProp.Tables.Count < 2)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Diagnostics, 51));
                                        return retVal;
                                    }


                                    // CopyToDataTable throws on an empty sequence, but the Any
                                    // check above guarantees at least one matching row when this
                                    // branch runs.
                                    oDsCustomPropCopy.Merge(oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"].AsEnumerable()
                                        .Where(row => row.Field<int>("OBJECT_TYPE") == ((int)CEnumerator.Objects.TASK_RULE)
                                                        && row.Field<int>("OBJECT_ID") == mnSkipSlNoNum).CopyToDataTable());

                                    oDsCustomPropRow = null;
                                    oDsCustomPropRow = null;

                                    // A single INPUT_MAIN row names the new task-rule instance as
                                    // TASK_RULE_DETAILS at revision 0, with the caller's
                                    // PROCESS_ID.
                                    oDsCustomPropRow = oDsCustomProp.Tables["INPUT_MAIN"].NewRow();

                                    oDsCustomPropRow["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                                    oDsCustomPropRow["OBJECT_ID"] = mnTaskRuleId;
                                    oDsCustomPropRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.TASK_RULE_DETAILS;
                                    oDsCustomPropRow["OBJECT_REV_NO"] = 0;

                                    oDsCustomProp.Tables["INPUT_MAIN"].Rows.Add(oDsCustomPropRow);

                                    // Only PROCESS_ID, CHAR_FIELD, CHAR_VALUE and LOV_ID are
                                    // projected from the caller's rows into the save schema.
                                    oDsCustomProp.Tables["INPUT_PROPERTIES"].Merge(new DataView(oDsCustomPropCopy.Tables[0]).ToTable(false, new string[] { "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID" }));
                                    // Marks every row in the prepared DataSet as unchanged before
                                    // it is handed to SaveCustomProperties by reference.
                                    oDsCustomProp.AcceptChanges();
                                    // On failure the latest baton message is copied into
                                    // PROCESS_DETAILS with error -1, and a diagnostics message is
                                    // added, before the method returns.
                                    if (oCustomProp.SaveCustomProperties(ref oDsCustomProp) == CEnumerator.ReturnCode.FAILURE)
                                    {
                                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()), "Task Rule create", CEnumerator.Objects.TASK_RULE, mnCreatedRuleId, oDsInput.Tables["INPUT_RULE_CREATE"].Rows[i]["RULE_DESCRIPTION"].ToString(), CEnumerator.ReturnCode.FAILURE, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), iError: -1);
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Diagnostics, 51));
                                        return retVal;
                                    }
                                }
                                else
                                {
                                    #region Custom Property - On Activity Level.
                                    // Query 33 takes the GENO_KEY, the TASK_RULE object type, the
                                    // process id and the custom-field object type, in that order.
                                    // The rows it returns are merged directly as property values.
                                    oCustomProp = new CCustomProperties(ref moBaton);
                                    oDsActRule = new DataSet();
                                    loStatements = new List<string>();
                                    loStatements.Add(mnGenKey.ToString());
                                    loStatements.Add(((int)CEnumerator.Objects.TASK_RULE).ToString());
                                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out int mnProcessId);
                                    loStatements.Add(mnProcessId.ToString());
                                    loStatements.Add(oCustomProp.GetCustomFieldObjectType((int)CEnumerator.Objects.TASK_RULE).ToString());
                                    oDsActRule = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Diagnostics, 33, loStatements), false);
                                    // If the activity level defines no properties, nothing is
                                    // saved for this row and the loop moves on.
                                    if (oDsActRule != null && oDsActRule.Tables.Count > 0 && oDsActRule.Tables[0].Rows.Count > 0)
                                    {
                                        oDsCustomProp = new DataSet();
                                        oDsCustomPropCopy = new DataSet();
                                        oDsCustomProp = oCustomProp.GetSchemaSaveCustomProperties();
                                        if (oDsCustomProp == null && oDsCustomProp.Tables.Count < 2)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomProperties, 267));
                                            return retVal;
                                        }
                                        DataRow oDsCustomPropRow;
                                        if (!oDsCustomProp.Tables["INPUT_PROPERTIES"].Columns.Contains("SKIP_MANDATORY_CHECK"))
                                        {
                                            DataColumn oSkipCompulsoryCheck = new DataColumn();
                                            oSkipCompulsoryCheck = new DataColumn("SKIP_MANDATORY_CHECK", typeof(int));

                                            if (mbPropertySubValidation)
                                                oSkipCompulsoryCheck.DefaultValue = 1;
                                            else
                                                oSkipCompulsoryCheck.DefaultValue = 0;


                                            oDsCustomProp.Tables["INPUT_PROPERTIES"].Columns.Add(oSkipCompulsoryCheck);
                                        }

                                        oDsCustomPropRow = null;
                                        oDsCustomPropRow = null;
                                        oDsCustomPropRow = oDsCustomProp.Tables["INPUT_MAIN"].NewRow();

                                        oDsCustomPropRow["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                                        oDsCustomPropRow["OBJECT_ID"] = mnWBSId;
                                        oDsCustomPropRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.TASK_RULE_DETAILS;
                                        oDsCustomPropRow["OBJECT_REV_NO"] = 0;

                                        oDsCustomProp.Tables["INPUT_MAIN"].Rows.Add(oDsCustomPropRow);
                                        oDsCustomProp.Tables["INPUT_PROPERTIES"].Merge(oDsActRule.Tables[0]);
                                        oDsCustomProp.AcceptChanges();
                                        // This failure returns without adding a message of its
                                        // own, leaving any message to SaveCustomProperties.
                                        if (oCustomProp.SaveCustomProperties(ref oDsCustomProp) == CEnumerator.ReturnCode.FAILURE)
                                        {
                                            retVal = CEnumerator.ReturnCode.FAILURE;
                                            return retVal;
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                        #endregion
                    }
                    // Reached only when no step above returned early.
                    retVal = CEnumerator.ReturnCode.SUCCEDED;
                }
                else
                    retVal = CEnumerator.ReturnCode.NO_DATA;

                // Last-access is touched only on SUCCEDED. NO_DATA and FAILURE leave it unchanged.
                if (retVal != CEnumerator.ReturnCode.FAILURE && retVal != CEnumerator.ReturnCode.NO_DATA)
                {
                    UpdateWBSLastAccess(CEnumerator.Objects.TASK, mnTaskId);
                }
            }
            catch (Exception ex)
            {
                // The exception text is wrapped in a module message. retVal keeps its current
                // value, so an exception after success was set, such as in UpdateWBSLastAccess,
                // still returns SUCCEDED.
                loErMsgs = new List<string>();
                loErMsgs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 1, loErMsgs));
            }
            finally
            {
                // Runs on every path, including early returns and exceptions, and matches the
                // Entry call at the start.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oDsRuleSet = null;
                oDsRTText = null;
                oDsCondition = null;
                m_oDrCreate = null;
                m_oLoSQL = null;
                loRuleIds = null;
                loStatements = null;
                loErMsgs = null;
                oTools = null;
                oPrj = null;
                oDsOutput = null;
                oDsTaskIdReCalc = null;
            }
            return retVal;
        }
    }
}
