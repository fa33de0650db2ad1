/*
 * Checks a batch of rule updates for one task against the stored rules, task dates, task settings
 * and user access, and reports its findings through moBaton.Messages. It reads INPUT_MAIN, then
 * loads through one CDBManager the stored rules, the progress mode, the custom property settings,
 * the order flag and the latest version completion. A loop over INPUT_RULE_UPDATE runs the per-row
 * checks, and most of them set batch-wide flags and collect rule names for summary messages after
 * the loop. Then come the in-batch duplicate name check, the finish date checks against task
 * start, task end and today, and a CSecurity property restriction check when a restricted field
 * changed. moBaton also supplies the login name for the access queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Private Functions
        /// <summary>
        /// Validates a batch of rule updates for one task before they are saved. Every check adds
        /// its message to moBaton.Messages, and the method returns Sucess only when bResult is
        /// still true at the end. Any other path, including an early return or a caught exception,
        /// returns FunctionError.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateTaskRule(System.Data.DataSet oDsInput)
        {
            // The diagnostics object brackets the method. Enter is logged at the start of the try
            // block and Exit in the finally block, so the early returns inside the try still log
            // Exit before the method leaves.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // oTools is used only near the end, where it supplies today's date at day accuracy for
            // the columns of the property restriction row that mark a changed date.
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            // oDBMgr is created only after the input shape has been checked. Every query and field
            // lookup made directly by this method then goes through this one instance.
            Wrench_Utilities.CDBManager oDBMgr;
            // obCore stays null until the restriction check after the loop, so a batch that
            // changes none of the restricted fields never creates a CSecurity instance.
            PelvaNix.CSecurity obCore = null;
            // This starts as FunctionError, so every early return and the catch path report
            // failure without setting it again.
            Wrench_Shared.CEnumerator.ReturnCode oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.FunctionError;
            // Table 0 of oDsTaskRule holds the stored rules of the task. It serves three checks:
            // whether an input RULE_ID exists, whether a new name clashes with another rule, and
            // which stored values each input field is compared with.
            DataSet oDsTaskRule = null;
            // Despite its name, dtRuleRestriction holds only the input rows that carry a
            // description, for the in-batch duplicate name check after the loop.
            DataTable dtRuleRestriction = null;
            // dsOrderHeaderDetails holds the task row read after the loop. It supplies the start
            // and end dates, the summary flag and EDIT_ACTUAL, and its ORDER_ID is copied into the
            // restriction row.
            DataSet dsOrderHeaderDetails = null;
            // dsParentRule is reused for the two parent queries of a row: first the existence of
            // the parent within the task, then the parent's RULE_SET_TYPE.
            DataSet dsParentRule = null;
            // dsStageGate is the parameter set for the single-field lookups. It is replaced by a
            // new DataSet before each lookup, so each query carries only the parameters added for
            // it.
            DataSet dsStageGate = null;
            // obRuleProRestriction is filled by IsPropertyRestrictionEnabled through its ref
            // argument. Its table 0 lists the restrictions that are filtered down to rule fields
            // later.
            DataSet obRuleProRestriction = null;
            DataSet dsTemp = null;
            // dsTaskData wraps the single row built from dt and dr. That row tells
            // ManagePropertyRestriction which rule fields this batch changes.
            DataSet dsTaskData = null;
            DataSet dsRuleAccess = null;
            DataTable dt = null;
            DataRow dr = null;
            DataRow[] drRestrictionRows = null;
            // ManagePropertyRestriction fills dsGetTaskRuleDetails through ref. Any row in its
            // table 0 is a restriction failure and makes the batch fail.
            DataSet dsGetTaskRuleDetails = null;
            // drRuleRestData is reused for each date column. Each time it holds the input rows
            // that have a non-empty value in that column.
            DataRow[] drRuleRestData = null;
            // oDrPreRuleInfo holds the stored rows whose RULE_ID matches the current input row.
            // Index 0 is read as the previous values of that rule.
            DataRow[] oDrPreRuleInfo = null;
            // dStartDateDb and dEndDateDb are used only when bDateValRule or bDateValOrder shows
            // that the task date was present and parsed.
            DateTime dStartDateDb = default(DateTime);
            DateTime dEndDateDb = default(DateTime);
            // dFormDate and dLoginDate hold the stored value and the incoming value of one finish
            // date while the two are compared. Each TryParse overwrites them.
            DateTime dFormDate = DateTime.Now;
            DateTime dLoginDate = DateTime.Now;
            // These lists are rebuilt before each query, so no value or SQL text from an earlier
            // query is passed on to the next call.
            List<string> slMsgParams = null;
            List<string> slFields = null;
            List<string> slValues = null;
            // Each sExternal string gathers rule names for one summary message: Aid for missing
            // parents, Bid for the rule set type, Cid for the stored-parent earned value check,
            // Did for earned value range, Eid for Standard mode without a validity row, and Gid
            // for restriction failure text.
            string sExternalAid = String.Empty, sExternalBid = String.Empty;
            string sExternalCid = String.Empty, sExternalDid = String.Empty;
            string sExternalEid = String.Empty;
            string sExternalGid = String.Empty;
            // iTaskId comes from INPUT_MAIN row 0 and keys almost every query below. If it does
            // not parse, the method returns at the first check.
            int iTaskId = -1;
            int iParent = -1;
            // iSummary and iStage take IS_SUMMARY and EDIT_ACTUAL of the task. With a value of -1
            // when the task row is missing, the summary actual-finish check does not fire.
            int iSummary = -1;
            int iStage = -1;
            int iChildRuleId = -1;
            // iRuleId is reused. It first receives the stored PARENT_RULE_ID in the earned value
            // check, and later the input RULE_ID in the custom property checks of the same row.
            int iRuleId = -1;
            int iParentRuleId = -1;
            int iAccessRuleId = -1;
            // iLevel holds the stored RULE_TYPE of the current rule. A value of 0 enables the
            // closure access check and, together with Rule, the custom property checks.
            int iLevel = -1;
            // iOrderId is read first from WBS_HEADER to find the order flag. The task row read
            // after the loop then replaces it before the restriction check.
            int iOrderId = -1;
            int iWbsId = -1;
            // iGenoKey is read twice. The custom property query sets the value used by the
            // template lookup in the loop, and the task row after the loop sets the value passed
            // to the restriction check.
            int iGenoKey = -1;
            List<int> slRuleIds = null;
            List<int> slOrderIds = null;
            decimal dEarnedValueActual = 0;
            decimal dCompletionValue = 0;
            // bResult is set to true only here and is otherwise only set to false. A failure
            // therefore cannot be undone, and later checks still run and add their messages.
            bool bResult = true;
            // bDateValRule and bDateValOrder become true only when the task's START_DATE or
            // END_DATE is non-empty and parses. Without a true flag, its whole block of date
            // checks is skipped.
            bool bDateValRule = false;
            bool bDateValOrder = false;
            // bDateValue and bEndDateValue start true and each switches off at the first violation
            // in its block, so each block adds at most one message.
            bool bDateValue = true;
            bool bEndDateValue = true;
            // Apart from bValueProgress, the flags from here through bForecastWithParent are set
            // inside the row loop and read only after it. Each one then adds one message for the
            // whole batch, however many rows tripped it.
            bool bParentNotExists = false;
            bool bRuleSetType = false;
            bool bEarnedValueRange = false;
            bool bChildEVGreaterThanParent = false;
            bool bValueProgress = false;
            bool bCompletionRange = false;
            bool bCompletionValueRange = false;
            bool bEarnedValueValueRange = false;
            bool bBlockValueWithoutRootWbs = false;
            bool bCustPlanned = false;
            bool bForecastRange = false;
            bool bForecastValueRange = false;
            bool bForecastWithParent = false;
            // These five change flags cover the whole batch. Any row whose field differs from its
            // stored value sets one, and together they decide whether the property restriction
            // check runs at all.
            bool bPlanDate = false;
            bool bFinishDate = false;
            bool bActualDate = false;
            bool bCompletionChanged = false;
            bool bCustPlannedChanged = false;
            // bNoChildRule starts true. It turns false when a rule whose actual finish changed has
            // a child rule, and it stays false for the rest of the batch.
            bool bNoChildRule = true;
            decimal dForecastedValue = 0;
            decimal dCustPlannedValue = 0;
            CCustomProperties obProp = null;
            // dsSaveTable is reused. Inside the loop it first holds the custom property save
            // schema, and later the template custom fields that decide whether the mandatory check
            // runs.
            DataSet dsSaveTable = null;
            DataSet dsCustomPropToSave = null;
            DataSet dsValidateDataForCustomProp = null;
            DataSet dsRuleChange = null;
            // iIds receives the WBS_TASK_RULE_ID of the current rule. That id, not the RULE_ID, is
            // the object id passed to the custom property validators.
            int iIds = -1;
            // After the TryParse below, an empty or non-numeric setting becomes 0, and 0 means
            // custom properties are checked on every update.
            int iValidateCustPropOnlyOnRuleClosure = -1;
            // isProcessRequired comes from ORDER_MASTER. A value of 1 in Standard mode turns on
            // the completion mismatch check for rows that set an actual finish.
            int isProcessRequired = -1;
            decimal dLatestCompletion = 0;
            bool bValidateCustomProperty = false;
            bool bSkipCustomProperty = false;
            // dRuleCompletionDb holds the stored completion of the current rule. It is read only
            // in the completion mismatch check.
            decimal dRuleCompletionDb = 0;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);

                // The input must contain INPUT_MAIN with a TASK_ID that parses as an integer. If
                // it is missing, the method stops here before any database call is made.
                if (oDsInput == null ||
                    oDsInput.Tables.Count < 2 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    !(int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                        (int)CEnumerator.Radar.RADAR_NODATAINPUT, null, 1));
                    return oReturnCode;
                }

                // A batch is passed without any checks only when every row carries the exception
                // assessment purpose. A single row with another purpose sends the whole batch
                // through full validation.
                if (oDsInput.Tables["INPUT_RULE_UPDATE"].Columns.Contains("PURPOSE")
                    && oDsInput.Tables["INPUT_RULE_UPDATE"].Select($"PURPOSE = {(int)CEnumerator.Wbs_Purpose.EXCEPTION_ASSESSMENT}").Length == oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Count)
                    return CEnumerator.ReturnCode.Sucess;

                // slFields carries the SQL text built by CSQLManager, and slValues carries the
                // values substituted into it. Both start empty for the stored rules query.
                slFields = new List<string>();
                slValues = new List<string>();

                oDBMgr = new Wrench_Utilities.CDBManager(ref moBaton);
                slValues.Add(iTaskId.ToString());
                // This loads the stored rules of the task. Each input row is matched against these
                // by RULE_ID to get its previous values.
                slFields.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.SECURITY, (int)CEnumerator.Security.SECURITYMGR_VALIDATE_EVENT_DATA, slValues),
                   "RULE_ID,RULE_DESCRIPTION,FORECAST_FINISH_DATE,PLAN_FINISH_DATE,ACT_FINISH_DATE,RULE_TYPE,CUST_PLANNED_VALUE,COMPLETION_PERCENTAGE,EARLY_FINISH_DATE,LATE_FINISH_DATE"));

                // The stored rule set has to be loaded before the loop, because each row's id
                // check and change detection select from its table 0.
                oDsTaskRule = oDBMgr.GetData(slFields, false);

                // Only a null result or a result with no tables stops here. An empty table passes,
                // and then the first input row fails the id check in the loop, which adds the
                // not-exists message and breaks.
                if (oDsTaskRule == null || oDsTaskRule.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                       (int)CEnumerator.Wbs.WBS_NORECORD_RULE, null, 1));
                    return oReturnCode;
                }
                dsStageGate = new DataSet();
                // The progress type sets the allowed range for completion, earned value and
                // forecast. Standard mode allows 0 to 100. Value mode allows 0 to 10000000.
                int iProgressType = 0;
                CSQLManager.MakeParm(ref dsStageGate, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                // iProgressType is also compared with Standard and StageGate further down, so the
                // mode decides which parent, closure and completion checks apply to each row.
                oDBMgr.GetFieldValue("WBS_DETAILS", "PROGRESS_VALUE_TYPE", ref iProgressType, dsStageGate);
                if (iProgressType == (int)CEnumerator.Wbs_ProgressType.Value)
                {
                    bValueProgress = true;
                }
                slValues = new List<string>();
                slFields = new List<string>();
                slValues.Add(iTaskId.ToString());
                slFields.Add(CSQLManager.GetSQL(CEnumerator.Modules.SECURITY, (int)CEnumerator.Wbs.GET_CUSTOM_PROPERTY_BY_TASK, slValues));
                // Row 0 of this result supplies the closure-only setting, the WBS_ID and the first
                // GENO_KEY. That is why an empty result stops the method with WBS_NORECORD_VALUE.
                dsValidateDataForCustomProp = oDBMgr.GetData(slFields, false);

                if (dsValidateDataForCustomProp == null || dsValidateDataForCustomProp.Tables.Count < 1 || dsValidateDataForCustomProp.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, (int)CEnumerator.Wbs.WBS_NORECORD_VALUE, null, 1));
                    return oReturnCode;
                }
                // VALIDATE_CUST_PROPERTY_ONLY_ON_RULE_CLOSURE equal to 0 means custom properties
                // are checked on every update. Any other value limits the check to rows that
                // supply an actual finish date.
                int.TryParse(dsValidateDataForCustomProp.Tables[0].Rows[0]["VALIDATE_CUST_PROPERTY_ONLY_ON_RULE_CLOSURE"].ToString(), out iValidateCustPropOnlyOnRuleClosure);
                // WBS_ID feeds the two-step order lookup below. A value that does not parse leaves
                // iWbsId at 0 for that lookup.
                int.TryParse(dsValidateDataForCustomProp.Tables[0].Rows[0]["WBS_ID"].ToString(), out iWbsId);

                // The caller can turn off the custom property checks for the whole batch by
                // sending SKIP_TASK_RULE_CUSTOM_PROPERTY = "1".
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_TASK_RULE_CUSTOM_PROPERTY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_TASK_RULE_CUSTOM_PROPERTY"].ToString().Equals("1"))
                {
                    // The test is on the exact text "1". Any other value, including "true" or
                    // "01", leaves the custom property checks on.
                    bSkipCustomProperty = true;
                }

                // The loop's template custom field query uses this GENO_KEY. The task row read
                // after the loop later overwrites iGenoKey.
                int.TryParse(dsValidateDataForCustomProp.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);

                // The order flag is found in two steps: from WBS_ID to ORDER_ID, then to the flag
                // on ORDER_MASTER. If that last lookup fails, validation stops with failure.
                DataSet dsOrder = new DataSet();
                CSQLManager.MakeParm(ref dsOrder, "WBS_ID", CEnumerator.DBManager.DataTypes.INTEGER, iWbsId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                oDBMgr.GetFieldValue("WBS_HEADER", "ORDER_ID", ref iOrderId, dsOrder);
                // A new DataSet is created so that the ORDER_MASTER lookup carries only ORDER_ID
                // and not the WBS_ID parameter used just before.
                dsOrder = new DataSet();
                CSQLManager.MakeParm(ref dsOrder, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                // Of the two order lookups, only this one's return code is tested. A failure here
                // returns FunctionError without adding any message.
                if (oDBMgr.GetFieldValue("ORDER_MASTER", "BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE", ref isProcessRequired, dsOrder) != CEnumerator.ReturnCode.Sucess)
                {
                    return oReturnCode;
                }

                slValues = new List<string>();
                slValues.Add(iTaskId.ToString());
                slFields = new List<string>();
                // dLatestCompletion is the completion of the latest task version. It stays 0 when
                // no version row exists, and the closure checks compare against that 0.
                slFields.Add(CSQLManager.GetSQL(CEnumerator.Modules.SECURITY, (int)CEnumerator.Wbs.GET_LATEST_WBS_TASK_VERSION_DETAILS, slValues));
                dsRuleChange = new DataSet();
                dsRuleChange = oDBMgr.GetData(slFields, false);
                // Only the first row of the version result is read. If the query returns nothing
                // or the value does not parse, dLatestCompletion is 0.
                if (dsRuleChange != null && dsRuleChange.Tables.Count > 0 && dsRuleChange.Tables[0].Rows.Count > 0)
                    decimal.TryParse(dsRuleChange.Tables[0].Rows[0]["COMPLETION_PERCENTAGE"].ToString(), out dLatestCompletion);

                // Most per-row failures only raise a flag and append a rule name here, so the
                // summary messages after the loop can list all affected rules at once. An unknown
                // id, a duplicate name or an empty name stops the loop with break.
                for (int i = 0; i < oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Count; ++i)
                {
                    //Check Rule Ids Validity
                    if (oDsTaskRule.Tables[0].Select(("RULE_ID = '" + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_ID"].ToString()) + "'").
                        Length < 1)
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                            (int)CEnumerator.Security.SECURITYMGR_RULENOTEXISTS, null, 1));
                        // break leaves the remaining rows unchecked. The batch-level checks after
                        // the loop still run and can add further messages before the method
                        // returns failure.
                        break;
                    }

                    //Check Duplicate Rules
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_DESCRIPTION"].ToString().Length > 0 &&
                        oDsTaskRule.Tables[0].Select("RULE_DESCRIPTION = '" + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]
                        ["RULE_DESCRIPTION"].ToString().Replace("'", "''").Replace("'", "*_NCS_SINGLE_QUOTES_*") + "'" + " AND " +
                        "RULE_ID <> " + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_ID"].ToString()).Length != 0)
                    {
                        // The clash check runs only for a non-empty new name and ignores the row's
                        // own stored record through RULE_ID <>. A DBNull name gives an empty
                        // string and skips both this check and the empty-name check.
                        bResult = false;
                        slMsgParams = new List<string>();
                        // The message takes an action word as its one parameter. The same "update"
                        // word is passed for the in-batch duplicate check after the loop.
                        slMsgParams.Add("update");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                            (int)CEnumerator.Security.SECURITYMGR_DUPLICATERULENAME, slMsgParams, 1));
                        break;
                    }

                    // A DBNull description means the name is not being changed. An empty string is
                    // an attempt to clear the name and is rejected.
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_DESCRIPTION"] != DBNull.Value && oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_DESCRIPTION"].ToString() == string.Empty)
                    {
                        bResult = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                            (int)CEnumerator.Security.SECURITYMGR_RULENAMECANNTOBEEMPTY, null, 1));
                        break;
                    }

                    // PARENT_RULE_ID is tested by text length, so DBNull and an empty string both
                    // mean no parent here. The else-if branch below then fires only for DBNull,
                    // not for an empty string.
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["PARENT_RULE_ID"].ToString().Length > 0)
                    {
                        // Only rows of rule type Rule that name a parent are checked here. The
                        // parent must exist in this task, and its RULE_SET_TYPE must be "1".
                        if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_TYPE"].ToString().Equals(((int)CEnumerator.Wbs_RuleType.Rule).ToString()))
                        {
                            //validating parent rule id 
                            int.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["PARENT_RULE_ID"].ToString(), out iParentRuleId);
                            slFields = new List<string>();
                            slValues = new List<string>();
                            dsParentRule = new DataSet();
                            slValues.Add(iTaskId.ToString());
                            slValues.Add(iParentRuleId.ToString());
                            dsParentRule = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SECURITY,
                                (int)CEnumerator.Security.SECURITYMGR_EXISTSPARENTID, slValues), false);
                            // A missing parent does not end the row's checks. The validity query
                            // below still runs, so the same rule name can appear in more than one
                            // summary list.
                            if (dsParentRule == null || dsParentRule.Tables.Count == 0 || dsParentRule.Tables[0].Rows.Count == 0)
                            {
                                bParentNotExists = true;
                                // Names of failing rules are collected into a comma list. This
                                // list becomes the parameter of the parent-not-exists message
                                // after the loop.
                                if (sExternalAid.Equals(string.Empty))
                                    sExternalAid = oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_DESCRIPTION"].ToString();
                                else
                                    sExternalAid = sExternalAid + "," + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_DESCRIPTION"].ToString();
                                bResult = false;
                            }
                            slFields = new List<string>();
                            slValues = new List<string>();
                            dsParentRule = new DataSet();
                            //checking the parent rule pre condition 
                            slValues.Add(iParentRuleId.ToString());
                            dsParentRule = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.EXCEPTIONASSESSMENT,
                               (int)CEnumerator.ExceptionAssessment.EXCPASSESSMENT_RULE_VALIDITYCHECK, slValues), false);
                            if (dsParentRule != null && dsParentRule.Tables.Count > 0 && dsParentRule.Tables[0].Rows.Count > 0)
                            {
                                if (!dsParentRule.Tables[0].Rows[0]["RULE_SET_TYPE"].ToString().Equals("1"))
                                {
                                    bRuleSetType = true;
                                    // Unlike sExternalAid, this list wraps each name in single
                                    // quotes. For two failing rules named Design and Build it
                                    // becomes 'Design','Build'.
                                    if (sExternalBid.Equals(string.Empty))
                                        sExternalBid = '\'' + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_DESCRIPTION"].ToString() + '\'';
                                    else
                                        sExternalBid = sExternalBid + ",'" + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_DESCRIPTION"].ToString() + '\'';
                                    bResult = false;
                                }
                            }
                            else if (iProgressType == (int)CEnumerator.Wbs_ProgressType.Standard)
                            {
                                // When the validity query returns nothing, the row fails only in
                                // Standard mode. In the other progress modes a missing validity
                                // row is accepted without a message.
                                bBlockValueWithoutRootWbs = true;
                                if (sExternalEid.Equals(string.Empty))
                                    sExternalEid = '\'' + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_DESCRIPTION"].ToString() + '\'';
                                else
                                    sExternalEid = sExternalEid + ",'" + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_DESCRIPTION"].ToString() + '\'';

                                bResult = false;
                            }
                            // In StageGate mode, a non-null but blank ACT_FINISH_DATE means the
                            // caller is clearing the actual finish of a child rule, and that is
                            // rejected.
                            if (iProgressType == (int)CEnumerator.Wbs_ProgressType.StageGate && oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["ACT_FINISH_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["ACT_FINISH_DATE"].ToString().Trim().Length == 0)
                            {
                                // This message is added at once, per row, rather than after the
                                // loop, so a batch with several such rows gets it several times.
                                bResult = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                                (int)CEnumerator.Security.SECURITYMGR_ACTUALFINISHDATECANTBEEMPTY, null, 1));
                            }
                        }
                    }
                    else if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["PARENT_RULE_ID"] == DBNull.Value && iProgressType == (int)CEnumerator.Wbs_ProgressType.StageGate)
                    {
                        // For a top-level rule in StageGate mode, clearing the actual finish is
                        // rejected only when the rule has children in WBS_TASK_RULES.
                        dsStageGate = new DataSet();
                        CSQLManager.MakeParm(ref dsStageGate, "RULE_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        // GetRowCount is evaluated first in this condition, so the count query
                        // runs for every top-level StageGate row, even a row that does not send an
                        // empty actual finish.
                        if ((oDBMgr.GetRowCount("WBS_TASK_RULES", "PARENT_RULE_ID", dsStageGate) > 0) && (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["ACT_FINISH_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["ACT_FINISH_DATE"].ToString().Trim().Length == 0))
                        {
                            bResult = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                          (int)CEnumerator.Security.SECURITYMGR_ACTUALFINISHDATECANTBEEMPTY, null, 1));
                        }
                    }

                    // When earned value is sent for a Rule row with no parent in the input, the
                    // stored PARENT_RULE_ID is read. A result below 1 means the rule has no
                    // parent, and the rule name is collected.
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["EARNED_VALUE"].ToString().Length > 0)
                    {
                        //validating parent rule
                        if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_TYPE"].ToString().Equals(((int)CEnumerator.Wbs_RuleType.Rule).ToString()) &&
                            oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["PARENT_RULE_ID"].ToString().Length == 0)
                        {
                            // Only Rule rows that send no parent are checked, and the parent is
                            // then taken from the stored record.
                            dsStageGate = new DataSet();
                            CSQLManager.MakeParm(ref dsStageGate, "RULE_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                            if (oDBMgr.GetFieldValue("WBS_TASK_RULES", "PARENT_RULE_ID", ref iRuleId, dsStageGate) == CEnumerator.ReturnCode.FunctionError)
                            {
                                // This return skips all the summary messages after the loop, so
                                // rule names already collected in the sExternal lists are not
                                // reported.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                                   (int)CEnumerator.Wbs.WBS_NORECORD_VALUE, null, 1));
                                return oReturnCode;
                            }
                            if (iRuleId < 1)
                            {
                                bChildEVGreaterThanParent = true;
                                if (sExternalCid.Equals(string.Empty))
                                    sExternalCid = "'" + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_DESCRIPTION"].ToString() + "'";
                                else
                                    sExternalCid = sExternalCid + ",'" + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_DESCRIPTION"].ToString() + "'";
                                bResult = false;
                            }
                        }
                    }
                    // The allowed range depends on the progress mode. Outside Value mode,
                    // completion and earned value must lie between 0 and 100, and in Value mode
                    // between 0 and 10000000. For example, 150 fails in Standard mode but passes
                    // in Value mode.
                    if (!bValueProgress)
                    {
                        // A blank or unparsable value leaves the last parsed dCompletionValue in
                        // place. Because of that, a blank cell can be judged by the previous row's
                        // value.
                        decimal.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["COMPLETION_PERCENTAGE"].ToString(), out dCompletionValue);
                        // TryParse sets dCompletionValue to 0 whenever the cell is blank or not a
                        // number, so such a row passes this range check as 0.
                        if (dCompletionValue < 0 || dCompletionValue > 100)
                        {
                            // Completion range failures collect no rule names, so the summary
                            // message after the loop cannot say which rows were out of range.
                            bCompletionRange = true;
                            bResult = false;
                        }

                        if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["EARNED_VALUE"].ToString().Length > 0)
                        {
                            // Earned value is parsed only when the cell has text. A non-numeric
                            // value becomes 0 and passes the range check.
                            decimal.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["EARNED_VALUE"].ToString(), out dEarnedValueActual);
                            if (dEarnedValueActual < 0 || dEarnedValueActual > 100)
                            {
                                bEarnedValueRange = true;
                                if (sExternalDid.Equals(string.Empty))
                                    sExternalDid = "'" + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_DESCRIPTION"].ToString() + "'";
                                else
                                    sExternalDid = sExternalDid + ",'" + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_DESCRIPTION"].ToString() + "'";
                                bResult = false;
                            }
                        }
                    }
                    else
                    {
                        decimal.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["COMPLETION_PERCENTAGE"].ToString(), out dCompletionValue);
                        // Both bounds are inclusive. A completion of 10000000 passes, while
                        // 10000000.01 or -1 fails.
                        if (dCompletionValue < 0 || dCompletionValue > 10000000)
                        {
                            bCompletionValueRange = true;
                            bResult = false;
                        }
                        if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["EARNED_VALUE"].ToString().Length > 0)
                        {
                            decimal.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["EARNED_VALUE"].ToString(), out dEarnedValueActual);
                            if (dEarnedValueActual < 0 || dEarnedValueActual > 10000000)
                            {
                                // This flag shares sExternalDid with the percent-mode earned value
                                // check. Its summary message is sent without the name list, so the
                                // names gathered here are not shown.
                                bEarnedValueValueRange = true;
                                if (sExternalDid.Equals(string.Empty))
                                    sExternalDid = '\'' + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_DESCRIPTION"].ToString() + '\'';
                                else
                                    sExternalDid = sExternalDid + ",'" + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_DESCRIPTION"].ToString() + '\'';
                                bResult = false;
                            }
                        }
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["FORECASTED_VALUE"].ToString().Length > 0)
                    {
                        if (!bValueProgress)
                        {
                            // A non-numeric forecast becomes 0 and passes. The parent check below
                            // still applies, because it depends only on the cell being non-empty.
                            decimal.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["FORECASTED_VALUE"].ToString(), out dForecastedValue);
                            if (dForecastedValue < 0 || dForecastedValue > 100)
                            {
                                bForecastRange = true;
                                bResult = false;
                            }
                        }
                        else
                        {
                            decimal.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["FORECASTED_VALUE"].ToString(), out dForecastedValue);
                            if (dForecastedValue < 0 || dForecastedValue > 10000000)
                            {
                                bForecastValueRange = true;
                                bResult = false;
                            }
                        }

                        // A forecast value may only be sent for a rule with no parent. Any row
                        // that has both a forecast and a parent fails.
                        if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["PARENT_RULE_ID"].ToString().Length > 0)
                        {
                            bForecastWithParent = true;
                            bResult = false;
                        }
                    }
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["CUST_PLANNED_VALUE"].ToString().Length > 0)
                    {
                        // As with the other values, a non-numeric planned value becomes 0 through
                        // TryParse and passes the range check.
                        decimal.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["CUST_PLANNED_VALUE"].ToString(), out dCustPlannedValue);
                        // The planned value is limited to 0 to 100 in both progress modes.
                        if (dCustPlannedValue < 0 || dCustPlannedValue > 100)
                        {
                            bCustPlanned = true;
                            bResult = false;
                        }
                    }

                    // The reset matters because Select returns a fresh array. The null and length
                    // tests below then guard every read of index 0.
                    oDrPreRuleInfo = null;
                    // The stored row for this rule is fetched again here, because the checks below
                    // compare each field with its stored value.
                    oDrPreRuleInfo = oDsTaskRule.Tables[0].Select(("RULE_ID = '" + oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_ID"].ToString()) + "'");
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["FORECAST_FINISH_DATE"].ToString().Length > 0 &&
                        oDrPreRuleInfo != null && oDrPreRuleInfo.Length != 0)
                    {
                        // dLoginDate receives the input value and dFormDate the stored one. Each
                        // date column overwrites both, so no date from an earlier row or column is
                        // reused.
                        DateTime.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["FORECAST_FINISH_DATE"].ToString(), out dLoginDate);
                        DateTime.TryParse(oDrPreRuleInfo[0]["FORECAST_FINISH_DATE"].ToString(), out dFormDate);
                        // Both dates are compared as text at minute precision, so differences in
                        // seconds are ignored. When a date fails to parse it becomes
                        // DateTime.MinValue and is then seen as changed.
                        if (dLoginDate.ToString("dd-MM-yyyy HH:mm") != dFormDate.ToString("dd-MM-yyyy HH:mm"))
                            bFinishDate = true;
                    }

                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["PLAN_FINISH_DATE"].ToString().Length > 0 &&
                        oDrPreRuleInfo != null && oDrPreRuleInfo.Length != 0)
                    {
                        // A stored DBNull plan date converts to an empty string and parses as
                        // DateTime.MinValue, so any plan date sent for such a rule counts as
                        // changed.
                        DateTime.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["PLAN_FINISH_DATE"].ToString(), out dLoginDate);
                        DateTime.TryParse(oDrPreRuleInfo[0]["PLAN_FINISH_DATE"].ToString(), out dFormDate);
                        if (dLoginDate.ToString("dd-MM-yyyy HH:mm") != dFormDate.ToString("dd-MM-yyyy HH:mm"))
                            bPlanDate = true;
                    }

                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["ACT_FINISH_DATE"].ToString().Length > 0 &&
                        oDrPreRuleInfo != null && oDrPreRuleInfo.Length != 0)
                    {
                        DateTime.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["ACT_FINISH_DATE"].ToString(), out dLoginDate);
                        DateTime.TryParse(oDrPreRuleInfo[0]["ACT_FINISH_DATE"].ToString(), out dFormDate);
                        if (dLoginDate.ToString("dd-MM-yyyy HH:mm") != dFormDate.ToString("dd-MM-yyyy HH:mm"))
                        {
                            // A changed actual finish date is what the restriction check at the
                            // end reacts to. When any rule in the batch has a child rule,
                            // bNoChildRule becomes false, and in value progress mode that blocks
                            // the whole batch.
                            bActualDate = true;
                            // This lookup asks for any rule of the task whose PARENT_RULE_ID is
                            // the current rule. Only whether iChildRuleId ends above 0 matters
                            // afterwards.
                            dsStageGate = new DataSet();
                            CSQLManager.MakeParm(ref dsStageGate, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            CSQLManager.MakeParm(ref dsStageGate, "PARENT_RULE_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            oDBMgr.GetFieldValue("WBS_TASK_RULES", "RULE_ID", ref iChildRuleId, dsStageGate);
                            if (iChildRuleId > 0)
                                bNoChildRule = false;

                            // An empty or non-numeric stored RULE_TYPE also yields 0 through
                            // TryParse, so such a rule takes the closure access path below.
                            int.TryParse(oDrPreRuleInfo[0]["RULE_TYPE"].ToString(), out iLevel);
                            // A stored RULE_TYPE of 0 is checked against
                            // ORDER_RULE_ACCESS_USER_GROUP. When that table has entries for the
                            // rule, the login user must have a row from the access query to close
                            // it.
                            if (iLevel == 0)
                            {
                                dsStageGate = new DataSet();
                                CSQLManager.MakeParm(ref dsStageGate, "RULE_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                // The access check runs only when the rule has entries in
                                // ORDER_RULE_ACCESS_USER_GROUP. Rules without entries can be
                                // closed by any login user.
                                if (oDBMgr.GetRowCount("ORDER_RULE_ACCESS_USER_GROUP", "RULE_ID", dsStageGate) > 0)
                                {
                                    int.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_ID"].ToString(), out iAccessRuleId);
                                    slValues = new List<string>();
                                    dsRuleAccess = new DataSet();
                                    slValues.Add(moBaton.msLoginName);
                                    slValues.Add(iAccessRuleId.ToString());
                                    // The query gets the login name first and the rule id second.
                                    // Any returned row grants the right to close the rule.
                                    dsRuleAccess = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SECURITY,
                                        (int)CEnumerator.Security.SECURITYMGR_RULEACCESSBYUSER, slValues), false);
                                    if (dsRuleAccess == null || dsRuleAccess.Tables.Count == 0 || dsRuleAccess.Tables[0].Rows.Count == 0)
                                    {
                                        // A missing access right fails the batch, but the loop
                                        // carries on, so the remaining checks of this row and of
                                        // later rows still run.
                                        bResult = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                                            (int)CEnumerator.Security.SECURITYMGR_NOACCESSTOCLOSERULE, null, 1));
                                    }
                                }
                            }
                        }
                    }

                    // The comparison is on raw strings, so "50" and "50.00" count as a change.
                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["COMPLETION_PERCENTAGE"].ToString().Length > 0 &&
                        oDrPreRuleInfo != null && oDrPreRuleInfo.Length != 0 &&
                        !oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["COMPLETION_PERCENTAGE"].ToString().Equals(oDrPreRuleInfo[0]["COMPLETION_PERCENTAGE"].ToString()))
                    {
                        // A completion sent for a rule whose stored completion is DBNull compares
                        // against an empty string and so counts as a change.
                        bCompletionChanged = true;
                    }

                    if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["CUST_PLANNED_VALUE"].ToString().Length > 0 &&
                        oDrPreRuleInfo != null && oDrPreRuleInfo.Length != 0 &&
                        !oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["CUST_PLANNED_VALUE"].ToString().Equals(oDrPreRuleInfo[0]["CUST_PLANNED_VALUE"].ToString()))
                    {
                        bCustPlannedChanged = true;
                    }

                    // This applies when the order blocks actual progress from going past later
                    // rules. Closing or re-closing a rule must keep completion equal to the latest
                    // version's completion. A rule that is already closed may also keep its stored
                    // value.
                    if (iProgressType == (int)CEnumerator.Wbs_ProgressType.Standard && isProcessRequired == 1)
                    {
                        // This parse replaces the value left by the range checks. A blank cell
                        // becomes 0 here unless the closed-rule branch below swaps in the stored
                        // completion.
                        decimal.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["COMPLETION_PERCENTAGE"].ToString(), out dCompletionValue);
                        // Only rows that send an actual finish are checked. A row that changes
                        // completion without an actual finish skips this check.
                        if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["ACT_FINISH_DATE"].ToString().Length > 0 &&
                            oDrPreRuleInfo != null && oDrPreRuleInfo.Length != 0)
                        {
                            decimal.TryParse(oDrPreRuleInfo[0]["COMPLETION_PERCENTAGE"].ToString(), out dRuleCompletionDb);
                            // A non-empty stored ACT_FINISH_DATE means the rule is already closed,
                            // so either the stored completion or the latest version completion is
                            // accepted.
                            if (oDrPreRuleInfo[0]["ACT_FINISH_DATE"].ToString().Length > 0)
                            {
                                // If completion is left blank on a rule that is already closed,
                                // the stored completion is used, so the row passes as unchanged.
                                if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["COMPLETION_PERCENTAGE"].ToString().Length == 0)
                                    dCompletionValue = dRuleCompletionDb;
                                // For example, with a latest completion of 40 and a stored
                                // completion of 30, an input of 30 or 40 passes and 35 fails.
                                if (dCompletionValue != dLatestCompletion && dRuleCompletionDb != dCompletionValue)
                                {
                                    bResult = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                                        (int)CEnumerator.Security.SECURITYMGR_COMPLETIONPERCENTAGEMISMATCH, null, 1));
                                }
                            }
                            else if (dCompletionValue != dLatestCompletion)
                            {
                                // For a rule being closed for the first time, a blank completion
                                // parses as 0, so it passes only when the latest version
                                // completion is also 0.
                                bResult = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                                    (int)CEnumerator.Security.SECURITYMGR_COMPLETIONPERCENTAGEMISMATCH, null, 1));
                            }
                        }
                    }

                    // iLevel keeps its value from the previous row when no stored row matches. In
                    // this loop that cannot happen, because unknown ids break out earlier.
                    if (oDrPreRuleInfo != null && oDrPreRuleInfo.Length != 0)
                        int.TryParse(oDrPreRuleInfo[0]["RULE_TYPE"].ToString(), out iLevel);
                    // Only rows whose stored type is Rule or 0 reach the custom property checks.
                    // Rows of other types move on to the next row here.
                    if (iLevel == (int)CEnumerator.Wbs_RuleType.Rule || iLevel == 0)
                    {
                        // CHECK CONDITION FOR RULE CLOSURE
                        bValidateCustomProperty = false;
                        if (!bSkipCustomProperty)
                        {
                            // bValidateCustomProperty is reset for each row, so only a row that
                            // qualifies on its own is checked.
                            if (iValidateCustPropOnlyOnRuleClosure == 0)
                            {
                                bValidateCustomProperty = true;
                            }
                            else
                            {
                                if (oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["ACT_FINISH_DATE"].ToString().Length > 0)
                                {
                                    bValidateCustomProperty = true;
                                }
                            }
                        }
                        if (bValidateCustomProperty)
                        {
                            // iRuleId now takes the input RULE_ID, replacing any stored parent id
                            // written into it earlier for this row.
                            int.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[i]["RULE_ID"].ToString(), out iRuleId);
                            // When the input carries custom properties for this rule, those values
                            // are validated through the save schema. continue then skips the
                            // mandatory check against the database.
                            if (oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"] != null && oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"].Rows.Count > 0)
                            {
                                // The table indexer returns null when TASK_RULE_CUSTOM_PROPERTY is
                                // absent, so such a batch goes straight to the database mandatory
                                // check. Field<int> throws on a DBNull OBJECT_TYPE or OBJECT_ID,
                                // and the catch block then reports that exception.
                                if (oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"].AsEnumerable().Any(row =>
                                {
                                    return (int)CEnumerator.Objects.WBS_TASK_RULES == row.Field<int>("OBJECT_TYPE") && row.Field<int>("OBJECT_ID") == iRuleId;
                                }))
                                {
                                    // The save schema is used only as a container. The tables
                                    // INPUT_MAIN and INPUT_PROPERTIES are filled below and then
                                    // handed to ValidateSaveCustomProperties.
                                    obProp = new CCustomProperties(ref moBaton);
                                    dsSaveTable = new DataSet();
                                    dsCustomPropToSave = new DataSet();

                                    dsSaveTable = obProp.GetSchemaSaveCustomProperties();
                                    if (dsSaveTable == null && dsSaveTable.Tables.Count < 2)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                                            (int)CEnumerator.Security.SECURITYMGR_MANDATORYCHECK, slValues, 1));
                                        bResult = false;
                                    }

                                    // Only the property rows of this rule are copied. The save
                                    // schema expects PROCESS_ID, CHAR_FIELD, CHAR_VALUE and
                                    // LOV_ID.
                                    dsCustomPropToSave.Merge(oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"].AsEnumerable().Where(row => row.Field<int>("OBJECT_TYPE") == (int)CEnumerator.Objects.WBS_TASK_RULES && row.Field<int>("OBJECT_ID") == iRuleId).CopyToDataTable());

                                    dsStageGate = new DataSet();
                                    // RULE_ID and TASK_ID together pick this rule's row within the
                                    // task. A failed lookup adds WBS_NORECORD_TASK, but the
                                    // validation below still runs.
                                    CSQLManager.MakeParm(ref dsStageGate, "RULE_ID", CEnumerator.DBManager.DataTypes.INTEGER, iRuleId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                    CSQLManager.MakeParm(ref dsStageGate, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                    // The property owner is the WBS_TASK_RULE_ID of this rule
                                    // within this task, not the RULE_ID itself.
                                    if (oDBMgr.GetFieldValue("WBS_TASK_RULES", "WBS_TASK_RULE_ID", ref iIds, dsStageGate) ==
                                        CEnumerator.ReturnCode.FunctionError)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, (int)CEnumerator.Wbs.WBS_NORECORD_TASK, null, 1));
                                        bResult = false;
                                    }
                                    DataRow drDataRow;
                                    drDataRow = null;

                                    // PROCESS_ID is copied from INPUT_MAIN row 0 into both the
                                    // header row and the property rows, so the validator sees one
                                    // process for the whole save set.
                                    drDataRow = dsSaveTable.Tables["INPUT_MAIN"].NewRow();
                                    drDataRow["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                                    drDataRow["OBJECT_ID"] = iIds;
                                    drDataRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.WBS_TASK_RULES;
                                    // Revision 0 is set because validation runs against the
                                    // current object and not a saved revision.
                                    drDataRow["OBJECT_REV_NO"] = 0;

                                    dsSaveTable.Tables["INPUT_MAIN"].Rows.Add(drDataRow);
                                    // ToTable is called with false, so duplicate property rows of
                                    // the rule are kept rather than merged into one.
                                    dsSaveTable.Tables["INPUT_PROPERTIES"].Merge(
                                       new DataView(dsCustomPropToSave.Tables[0]).
                                           ToTable(false, new string[] { "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID" }));
                                    // AcceptChanges marks the added rows as unchanged before they
                                    // are handed to the validator.
                                    dsSaveTable.AcceptChanges();

                                    // Only FunctionError counts as a failure here. Any other
                                    // return code lets the row pass this check.
                                    if (obProp.ValidateSaveCustomProperties(ref dsSaveTable) == CEnumerator.ReturnCode.FunctionError)
                                    {
                                        bResult = false;
                                    }

                                    continue;
                                }
                            }

                            dsStageGate = new DataSet();
                            CSQLManager.MakeParm(ref dsStageGate, "RULE_ID", CEnumerator.DBManager.DataTypes.INTEGER, iRuleId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            CSQLManager.MakeParm(ref dsStageGate, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                            // This is the same WBS_TASK_RULE_ID lookup as in the input branch. It
                            // is needed here because that branch ends the row with continue.
                            if (oDBMgr.GetFieldValue("WBS_TASK_RULES", "WBS_TASK_RULE_ID", ref iIds, dsStageGate) ==
                                CEnumerator.ReturnCode.FunctionError)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, (int)CEnumerator.Wbs.WBS_NORECORD_TASK, null, 1));
                                bResult = false;
                            }

                            slValues = new List<string>();
                            slValues.Add(((int)CEnumerator.Objects.WBS_RULES).ToString());
                            slValues.Add(iGenoKey.ToString());
                            slFields = new List<string>();
                            // The mandatory check runs only when the rule template defines custom
                            // fields for this GENO_KEY.
                            slFields.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.COMMON,
                                (int)CEnumerator.Common.COMMON_CUSTOMPROPERTYFORADD, slValues), "FIELD_NAME,CHAR_NAME"));
                            // The template query uses the WBS_RULES object type and the GENO_KEY
                            // read before the loop. If the template defines no custom fields, the
                            // rule passes with no further check.
                            dsSaveTable = oDBMgr.GetData(slFields, false);
                            if (dsSaveTable != null && dsSaveTable.Tables.Count > 0 && dsSaveTable.Tables[0].Rows.Count > 0)
                            {
                                slValues = new List<string>();
                                slValues.Add(" Rule ");
                                obProp = new CCustomProperties(ref moBaton);
                                // The mandatory check reads the stored properties of
                                // WBS_TASK_RULE_ID iIds at revision 0. Any result other than
                                // Sucess fails the row.
                                if (obProp.CheckMandatoryCustomProperties(iIds, 0, CEnumerator.Objects.WBS_TASK_RULES, -1) != CEnumerator.ReturnCode.Sucess)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON,
                                        (int)CEnumerator.Common.COMMON_CUSTOMPOERPTYCANTBENULL, null, 1));
                                    bResult = false;
                                }
                            }
                        }
                    }
                }

                // A new empty table is the default. When no row has a description, the distinct
                // count below is skipped because Rows.Count is 0.
                dtRuleRestriction = new DataTable();
                // Duplicate names inside the batch itself are found here. Rows without a
                // description are left out, and the number of distinct names is compared with the
                // number of rows.
                if (oDsInput.Tables["INPUT_RULE_UPDATE"].Select("LEN(CONVERT(RULE_DESCRIPTION, 'System.String')) > 0").Length != 0)
                {
                    // The Select is repeated inside the if because CopyToDataTable throws on an
                    // empty sequence.
                    dtRuleRestriction = oDsInput.Tables["INPUT_RULE_UPDATE"].Select("LEN(CONVERT(RULE_DESCRIPTION, 'System.String')) > 0").CopyToDataTable();
                }
                // For example, three described rows named A, B and A give two distinct names
                // against three rows, so the duplicate message is added.
                if (dtRuleRestriction != null && dtRuleRestriction.Rows.Count > 0 && dtRuleRestriction.DefaultView.ToTable(true, "RULE_DESCRIPTION").Rows.Count != dtRuleRestriction.Rows.Count)
                {
                    bResult = false;
                    slMsgParams = new List<string>();
                    slMsgParams.Add("update");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                        (int)CEnumerator.Security.SECURITYMGR_DUPLICATERULENAME, slMsgParams, 1));
                }

                slFields = new List<string>();
                slValues = new List<string>();
                slValues.Add(iTaskId.ToString());
                // The dates and flags of the task are loaded here. GENO_KEY read here replaces the
                // value read earlier, and it is used for the restriction lookup.
                slFields.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.SECURITY, (int)CEnumerator.Security.SECURITYMGR_RULEEXISTS, slValues),
                    "START_DATE,END_DATE,PARENT_ID,IS_SUMMARY,ORDER_ID,EDIT_ACTUAL,GENO_KEY"));
                dsOrderHeaderDetails = new DataSet();
                dsOrderHeaderDetails = oDBMgr.GetData(slFields, false);
                // If the task row is missing, both date flags stay false and iSummary stays -1, so
                // the start, end and summary-task checks are all skipped.
                if (dsOrderHeaderDetails != null && dsOrderHeaderDetails.Tables.Count > 0 && dsOrderHeaderDetails.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsOrderHeaderDetails.Tables[0].Rows[0]["PARENT_ID"].ToString(), out iParent);
                    int.TryParse(dsOrderHeaderDetails.Tables[0].Rows[0]["IS_SUMMARY"].ToString(), out iSummary);
                    int.TryParse(dsOrderHeaderDetails.Tables[0].Rows[0]["EDIT_ACTUAL"].ToString(), out iStage);
                    int.TryParse(dsOrderHeaderDetails.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                    int.TryParse(dsOrderHeaderDetails.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                    // A date that is empty or does not parse leaves bDateValRule false, so the
                    // start date block is skipped rather than compared against DateTime.MinValue.
                    if (dsOrderHeaderDetails.Tables[0].Rows[0]["START_DATE"].ToString().Length > 0 && DateTime.TryParse(dsOrderHeaderDetails.Tables[0].Rows[0]["START_DATE"].ToString(), out dStartDateDb))
                        bDateValRule = true;

                    if (dsOrderHeaderDetails.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0 && DateTime.TryParse(dsOrderHeaderDetails.Tables[0].Rows[0]["END_DATE"].ToString(), out dEndDateDb))
                        bDateValOrder = true;
                }

                // Each finish date column is checked against the task start in turn. After the
                // first violation, bDateValue is false and the later columns are skipped, so only
                // one start-date message is added.
                if (bDateValRule)
                {
                    drRuleRestData = oDsInput.Tables["INPUT_RULE_UPDATE"].Select("LEN(CONVERT(FORECAST_FINISH_DATE, 'System.String')) > 0");
                    if (drRuleRestData != null && drRuleRestData.Length != 0)
                    {
                        DataSet dsRRData = new DataSet();
                        // Merging DataRow objects into an empty DataSet creates a table with the
                        // source table's name and schema. Tables[0] is that table.
                        dsRRData.Merge(drRuleRestData);
                        // The start date is written in yyyy/MM/dd form so that the DataTable
                        // expression parser reads it the same way in every culture.
                        if (dsRRData.Tables[0].Select("FORECAST_FINISH_DATE < CONVERT('" + dStartDateDb.ToString("yyyy/MM/dd HH:mm:ss") + "','System.DateTime')").Length != 0)
                        {
                            // One message covers all five finish date columns, so it does not say
                            // which column or which rule was earlier than the task start.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                                (int)CEnumerator.Security.SECURITYMGR_FINISHDATECANTLESSSTARTDATERULE, null, 1));
                            bResult = false;
                            bDateValue = false;
                        }
                    }
                    if (bDateValue)
                    {
                        drRuleRestData = oDsInput.Tables["INPUT_RULE_UPDATE"].Select("LEN(CONVERT(PLAN_FINISH_DATE, 'System.String')) > 0");
                        if (drRuleRestData != null && drRuleRestData.Length != 0)
                        {
                            DataSet dsRRData = new DataSet();
                            dsRRData.Merge(drRuleRestData);
                            if (dsRRData.Tables[0].Select("PLAN_FINISH_DATE < CONVERT('" + dStartDateDb.ToString("yyyy/MM/dd HH:mm:ss") + "','System.DateTime')").Length != 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                                    (int)CEnumerator.Security.SECURITYMGR_FINISHDATECANTLESSSTARTDATERULE, null, 1));
                                bResult = false;
                                bDateValue = false;
                            }
                        }
                    }
                    if (bDateValue)
                    {
                        drRuleRestData = oDsInput.Tables["INPUT_RULE_UPDATE"].Select("LEN(CONVERT(ACT_FINISH_DATE, 'System.String')) > 0");
                        if (drRuleRestData != null && drRuleRestData.Length != 0)
                        {
                            DataSet dsRRData = new DataSet();
                            dsRRData.Merge(drRuleRestData);
                            if (dsRRData.Tables[0].Select("ACT_FINISH_DATE < CONVERT('" + dStartDateDb.ToString("yyyy/MM/dd HH:mm:ss") + "','System.DateTime')").Length != 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                               (int)CEnumerator.Security.SECURITYMGR_FINISHDATECANTLESSSTARTDATERULE, null, 1));
                                bResult = false;
                                bDateValue = false;
                            }
                        }
                    }
                    if (bDateValue)
                    {
                        drRuleRestData = oDsInput.Tables["INPUT_RULE_UPDATE"].Select("LEN(CONVERT(EARLY_FINISH_DATE, 'System.String')) > 0");
                        if (drRuleRestData != null && drRuleRestData.Length != 0)
                        {
                            DataSet dsRRData = new DataSet();
                            dsRRData.Merge(drRuleRestData);
                            if (dsRRData.Tables[0].Select("EARLY_FINISH_DATE < CONVERT('" + dStartDateDb.ToString("yyyy/MM/dd HH:mm:ss") + "','System.DateTime')").Length != 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                                   (int)CEnumerator.Security.SECURITYMGR_FINISHDATECANTLESSSTARTDATERULE, null, 1));
                                bResult = false;
                                bDateValue = false;
                            }
                        }
                    }
                    if (bDateValue)
                    {
                        drRuleRestData = oDsInput.Tables["INPUT_RULE_UPDATE"].Select("LEN(CONVERT(LATE_FINISH_DATE, 'System.String')) > 0");
                        if (drRuleRestData != null && drRuleRestData.Length != 0)
                        {
                            DataSet dsRRData = new DataSet();
                            dsRRData.Merge(drRuleRestData);
                            if (dsRRData.Tables[0].Select("LATE_FINISH_DATE < CONVERT('" + dStartDateDb.ToString("yyyy/MM/dd HH:mm:ss") + "','System.DateTime')").Length != 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                               (int)CEnumerator.Security.SECURITYMGR_FINISHDATECANTLESSSTARTDATERULE, null, 1));
                                bResult = false;
                                bDateValue = false;
                            }
                        }
                    }
                }
                // The same checks run against the task end date, using bEndDateValue in the same
                // way. Actual finish is left out here, because it is limited by today's date
                // below.
                if (bDateValOrder)
                {
                    drRuleRestData = oDsInput.Tables["INPUT_RULE_UPDATE"].Select("LEN(CONVERT(FORECAST_FINISH_DATE, 'System.String')) > 0");
                    if (drRuleRestData != null && drRuleRestData.Length != 0)
                    {
                        DataSet dsRRData = new DataSet();
                        dsRRData.Merge(drRuleRestData);
                        // The comparison is strict, so a finish date equal to the task end date
                        // passes and only a later one fails.
                        if (dsRRData.Tables[0].Select("FORECAST_FINISH_DATE > CONVERT('" + dEndDateDb.ToString("yyyy/MM/dd HH:mm:ss") + "','System.DateTime')").Length != 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                                (int)CEnumerator.Security.SECURITYMGR_FINISHDATECANTGREATERENDDATERULE, null, 1));
                            bResult = false;
                            bEndDateValue = false;
                        }
                    }
                    if (bEndDateValue)
                    {
                        drRuleRestData = oDsInput.Tables["INPUT_RULE_UPDATE"].Select("LEN(CONVERT(PLAN_FINISH_DATE, 'System.String')) > 0");
                        if (drRuleRestData != null && drRuleRestData.Length != 0)
                        {
                            DataSet dsRRData = new DataSet();
                            dsRRData.Merge(drRuleRestData);
                            if (dsRRData.Tables[0].Select("PLAN_FINISH_DATE > CONVERT('" + dEndDateDb.ToString("yyyy/MM/dd HH:mm:ss") + "','System.DateTime')").Length != 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                                    (int)CEnumerator.Security.SECURITYMGR_FINISHDATECANTGREATERENDDATERULE, null, 1));
                                bResult = false;
                                bEndDateValue = false;
                            }
                        }
                    }
                    if (bEndDateValue)
                    {
                        drRuleRestData = oDsInput.Tables["INPUT_RULE_UPDATE"].Select("LEN(CONVERT(EARLY_FINISH_DATE, 'System.String')) > 0");
                        if (drRuleRestData != null && drRuleRestData.Length != 0)
                        {
                            DataSet dsRRData = new DataSet();
                            dsRRData.Merge(drRuleRestData);
                            if (dsRRData.Tables[0].Select("EARLY_FINISH_DATE > CONVERT('" + dEndDateDb.ToString("yyyy/MM/dd HH:mm:ss") + "','System.DateTime')").Length != 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                                   (int)CEnumerator.Security.SECURITYMGR_FINISHDATECANTGREATERENDDATERULE, null, 1));
                                bResult = false;
                                bEndDateValue = false;
                            }
                        }
                    }
                    if (bEndDateValue)
                    {
                        drRuleRestData = oDsInput.Tables["INPUT_RULE_UPDATE"].Select("LEN(CONVERT(LATE_FINISH_DATE, 'System.String')) > 0");
                        if (drRuleRestData != null && drRuleRestData.Length != 0)
                        {
                            DataSet dsRRData = new DataSet();
                            dsRRData.Merge(drRuleRestData);
                            if (dsRRData.Tables[0].Select("LATE_FINISH_DATE > CONVERT('" + dEndDateDb.ToString("yyyy/MM/dd HH:mm:ss") + "','System.DateTime')").Length != 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                                   (int)CEnumerator.Security.SECURITYMGR_FINISHDATECANTGREATERENDDATERULE, null, 1));
                                bResult = false;
                                bEndDateValue = false;
                            }
                        }
                    }
                }
                // This selection is outside both date blocks, so the summary-task and today checks
                // run even when the task has no start or end date.
                drRuleRestData = oDsInput.Tables["INPUT_RULE_UPDATE"].Select("LEN(CONVERT(ACT_FINISH_DATE, 'System.String')) > 0");
                if (drRuleRestData != null && drRuleRestData.Length != 0)
                {
                    // Setting an actual finish on a summary task is allowed only when EDIT_ACTUAL
                    // is 1.
                    if (iSummary == 1 && iStage != 1)
                    {
                        // An actual finish on a summary task fails unless EDIT_ACTUAL is 1. A task
                        // row that was not found leaves iSummary at -1, which skips this check.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                          (int)CEnumerator.Security.SECURITYMGR_PROGRESSTYPECANTBEROOTWBSANDSTAGEGATE, null, 1));
                        bResult = false;
                    }

                    DataSet dsRRData = new DataSet();
                    dsRRData.Merge(drRuleRestData);
                    // The limit is 23:59 of today, so an actual finish anywhere within today is
                    // accepted.
                    if (dsRRData.Tables["INPUT_RULE_UPDATE"].Select("CONVERT(ACT_FINISH_DATE,'System.DateTime') > CONVERT('" +
                       DateTime.Now.ToString("yyyy/MM/dd 23:59") + "','System.DateTime')").Length != 0)
                    {
                        // The merged table takes the name INPUT_RULE_UPDATE, which is why this
                        // Select can address it by name while the date blocks above use Tables[0].
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                           (int)CEnumerator.Security.SECURITYMGR_ACTUALFINISHDATECANTGREATERTODAY, null, 1));
                        bResult = false;
                    }
                }
                // In Value mode, one changed actual finish on a rule that has a child fails the
                // whole batch, including rows that have no children.
                if (!bNoChildRule && bValueProgress)
                {
                    bResult = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                           (int)CEnumerator.Security.SECURITYMGR_CANTUPDATEVALUEIFNORSWBS, null, 1));
                }

                slValues = new List<string>();
                if (bParentNotExists)
                {
                    slValues = new List<string>();
                    // The collected names become the message's one parameter. For example, rows
                    // named Design and Build with missing parents give "Design,Build".
                    slValues.Add(sExternalAid);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                        (int)CEnumerator.Security.SECURITYMGR_PARENTRULETYPENOTEXIST, slValues, 1));
                }
                if (bRuleSetType)
                {
                    slValues = new List<string>();
                    slValues.Add(sExternalBid);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                        (int)CEnumerator.Security.SECURITYMGR_RULESETTYPECANNOTBESIMPLE, slValues, 1));
                }
                if (bEarnedValueRange)
                {
                    slValues = new List<string>();
                    slValues.Add(sExternalDid);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                        (int)CEnumerator.Security.SECURITYMGR_EARNEDVALUE_RANGE, slValues, 1));
                }
                if (bChildEVGreaterThanParent)
                {
                    slValues = new List<string>();
                    slValues.Add(sExternalCid);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                        (int)CEnumerator.Security.SECURITYMGR_CHILDEVCANTBEGREATERTHANPARENT, slValues, 1));
                }
                if (bCompletionRange)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                        (int)CEnumerator.Security.SECURITYMGR_COMPLETION_PER_RANGE, null, 1));
                    bResult = false;
                }
                // In Value mode the completion range message comes from the exception assessment
                // module rather than the security module used for percent mode.
                if (bCompletionValueRange)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.EXCEPTIONASSESSMENT,
                        (int)CEnumerator.ExceptionAssessment.EXCPASSESSMENT_COMPLETION_RANGE_INTEGER, null, 1));
                    bResult = false;
                }
                if (bEarnedValueValueRange)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.EXCEPTIONASSESSMENT,
                        (int)CEnumerator.ExceptionAssessment.EXCPASSESSMENT_EARNEDVALUE_RANGE_INTEGER, null, 1));
                    bResult = false;
                }
                if (bForecastRange)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                        (int)CEnumerator.Security.SECURITYMGR_FORECASTVALUE_RANGE, null, 1));
                    bResult = false;
                }
                if (bForecastValueRange)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                        (int)CEnumerator.Security.SECURITYMGR_FORECASTVALUE_RANGE_INTEGER, null, 1));
                    bResult = false;
                }
                // One message is added for the batch, without names, even when several rows send a
                // forecast together with a parent.
                if (bForecastWithParent)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                        (int)CEnumerator.Security.SECURITYMGR_FORECASTVALUEFORROOTRULEONLY, null, 1));
                    bResult = false;
                }
                if (bBlockValueWithoutRootWbs)
                {
                    slValues = new List<string>();
                    slValues.Add(sExternalEid);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                        (int)CEnumerator.Security.SECURITYMGR_PROGRESSRULETYPECANTBEROOTWBS, slValues, 1));
                    bResult = false;
                }
                if (bCustPlanned)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.EXCEPTIONASSESSMENT,
                       (int)CEnumerator.ExceptionAssessment.EXCPASSESSMENT_PERCENT_RANGE, null, 1));
                    bResult = false;
                }
                // The property restriction check runs only if some rule in the batch changed a
                // restricted field. The flags are shared by the whole batch.
                if (bFinishDate || bPlanDate || bActualDate || bCompletionChanged || bCustPlannedChanged)
                {
                    // obCore is still null on this path, so a CSecurity instance is created here
                    // for both the enabled check and ManagePropertyRestriction.
                    if (obCore == null)
                        obCore = new CSecurity(ref moBaton);
                    slRuleIds = new List<int>();
                    // Despite its name, slRuleIds holds the task's GENO_KEY here.
                    slRuleIds.Add(iGenoKey);
                    slOrderIds = new List<int>();
                    slOrderIds.Add(iOrderId);
                    // When restrictions are not enabled for this user, order and GENO_KEY, the
                    // batch skips the rest of the restriction check and keeps its current result.
                    if (obCore.IsPropertyRestrictionEnabled(CEnumerator.Objects.WBS, moBaton.msLoginName, ref obRuleProRestriction, slOrderIds, slRuleIds))
                    {
                        dsTemp = new DataSet();
                        // Only restrictions on the five rule fields tracked by the change flags
                        // are kept. Each field name matches one flag set in the loop.
                        drRestrictionRows = obRuleProRestriction.Tables[0].Select("OBJECT_SUB_TYPE = " + (int)CEnumerator.Objects.WBS_RULES + " AND (FIELD_NAME='ACT_FINISH_DATE' OR FIELD_NAME='PLAN_FINISH_DATE' OR " +
                            "FIELD_NAME='FORECAST_FINISH_DATE' OR FIELD_NAME='COMPLETION_PERCENTAGE' OR FIELD_NAME='CUST_PLANNED_VALUE')");
                        if (drRestrictionRows != null && drRestrictionRows.Length != 0)
                        {
                            dsTemp.Merge(drRestrictionRows);
                            dsTaskData = new DataSet();
                            dt = new DataTable();
                            // The typed columns let ManagePropertyRestriction tell a filled column
                            // from DBNull. Only the columns whose change flag is set get a value.
                            dt.Columns.Add("GENO_KEY", typeof(int));
                            dt.Columns.Add("ORDER_ID", typeof(int));
                            dt.Columns.Add("PLAN_FINISH_DATE", typeof(DateTime));
                            dt.Columns.Add("FORECAST_FINISH_DATE", typeof(DateTime));
                            dt.Columns.Add("ACT_FINISH_DATE", typeof(DateTime));
                            dt.Columns.Add("COMPLETION_PERCENTAGE", typeof(decimal));
                            dt.Columns.Add("CUST_PLANNED_VALUE", typeof(decimal));

                            dr = dt.NewRow();

                            // Only the changed columns are filled in. Today's date and the value 5
                            // just mark a column as changed for ManagePropertyRestriction; the
                            // real values are not passed.
                            if (oDsInput.Tables.Contains("INPUT_TASK_DETAILS") && oDsInput.Tables["INPUT_TASK_DETAILS"].Rows.Count > 0)
                                dr["GENO_KEY"] = oDsInput.Tables["INPUT_TASK_DETAILS"].Rows[0]["GENO_KEY"];
                            // The ORDER_ID column is filled only when the task row was found.
                            // Otherwise it stays DBNull.
                            if (dsOrderHeaderDetails != null && dsOrderHeaderDetails.Tables.Count > 0 && dsOrderHeaderDetails.Tables[0].Rows.Count > 0)
                                dr["ORDER_ID"] = dsOrderHeaderDetails.Tables[0].Rows[0]["ORDER_ID"];
                            if (bPlanDate)
                                dr["PLAN_FINISH_DATE"] = oTools.GetDate(CEnumerator.TimeAccuracy.Day_Accuracy);
                            if (bFinishDate)
                                dr["FORECAST_FINISH_DATE"] = oTools.GetDate(CEnumerator.TimeAccuracy.Day_Accuracy);
                            if (bActualDate)
                                dr["ACT_FINISH_DATE"] = oTools.GetDate(CEnumerator.TimeAccuracy.Day_Accuracy);
                            if (bCompletionChanged)
                                dr["COMPLETION_PERCENTAGE"] = 5;
                            if (bCustPlannedChanged)
                                dr["CUST_PLANNED_VALUE"] = 5;

                            dt.Rows.Add(dr);
                            dsTaskData.Tables.Add(dt);

                            // The call gets the task id, the filtered restrictions and the single
                            // change row, and returns its failures through dsGetTaskRuleDetails.
                            obCore.ManagePropertyRestriction(CEnumerator.Objects.WBS, iTaskId, dsTemp, dsTaskData, ref dsGetTaskRuleDetails);
                            if (dsGetTaskRuleDetails != null && dsGetTaskRuleDetails.Tables.Count > 0 && dsGetTaskRuleDetails.Tables[0].Rows.Count > 0)
                            {
                                // With a single failure, its text is used as the message directly.
                                // With several, the distinct property names are sorted and joined
                                // into one message such as "(A,B)".
                                if (dsGetTaskRuleDetails.Tables[0].Rows.Count == 1)
                                {
                                    sExternalGid = dsGetTaskRuleDetails.Tables[0].Rows[0]["FAILURE"].ToString();
                                    slFields = new List<string>();
                                    slFields.Add(sExternalGid);
                                    // A single failure adds the FAILURE text itself to the
                                    // messages rather than a catalog message built by GetMessage.
                                    moBaton.Messages.Add(sExternalGid);
                                }
                                else
                                {
                                    // For example, failures named Completion, Plan Finish and
                                    // Completion become the parameter "(Completion,Plan Finish)".
                                    string[] s = dsGetTaskRuleDetails.Tables[0].AsEnumerable()
                                                         .OrderBy(row => row.Field<string>("PROPERTY_DISP_NAME"))
                                                         .Select(row => row.Field<string>("PROPERTY_DISP_NAME"))
                                                         .Distinct()
                                                         .ToArray();
                                    sExternalGid = "(" + string.Join(",", s) + ")";
                                    slFields = new List<string>();
                                    slFields.Add(sExternalGid);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON,
                                         (int)CEnumerator.Common.COMMON_ERROR_MULTIPLE, slFields, 1));
                                }
                                // Any restriction failure fails the batch, whether one row or
                                // several came back.
                                bResult = false;
                            }
                        }
                    }
                }

                // Besides the pass-through for an all-exception-assessment batch, this is the only
                // place that returns Sucess.
                if (bResult)
                    oReturnCode = CEnumerator.ReturnCode.Sucess;
            }
            catch (Exception e)
            {
                // An exception is reported as a message, and the method returns FunctionError.
                slMsgParams = new List<string>();
                slMsgParams.Add(e.Message);
                // The exception text is the message's one parameter, and oReturnCode keeps its
                // initial FunctionError.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, (int)CEnumerator.Security.SECURITYMGR_ERROR, slMsgParams, 1));
            }
            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                // oDiag is released only after Exit has been logged on the line above.
                oDiag = null;
                drRuleRestData = null;
                slMsgParams = null;
                dsOrderHeaderDetails = null;
                dsStageGate = null;
                dtRuleRestriction = null;
                dsParentRule = null;
                sExternalDid = null;
                sExternalCid = null;
                sExternalAid = null;
                sExternalBid = null;
                slFields = null;
                slValues = null;
                oDBMgr = null;
                oTools = null;
            }
            // This line is reached after normal completion or after the catch. The early returns
            // inside the try leave before it, once the finally block has run.
            return oReturnCode;
        }
        #endregion
    }
}
