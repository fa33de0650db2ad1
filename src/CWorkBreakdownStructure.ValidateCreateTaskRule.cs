/*
 * Checks a batch of task rule and measurement item rows against the task they belong to, the rules
 * already stored on it and several task-level and order-level settings, before any of them is
 * created. It first reads INPUT_MAIN for the task and process ids. It then loads the task header,
 * the stored rules, the task dates, the stored completion percentages and two settings, and runs
 * batch-wide checks on ids, names, date windows and progress type. Next it walks INPUT_RULE_CREATE
 * row by row, issuing more queries per row. Each row either reports at once or raises a flag that
 * becomes one combined message after the loop. Every helper shares moBaton, and the diagnostics
 * start and end calls bracket every exit path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Validates a batch of task rules and measurement items before creation. Returns Success
        /// only when every check passes; otherwise it returns DefaultError and leaves one or more
        /// messages on moBaton.Messages. Row-level failures are also written into PROCESS_DETAILS
        /// against the row's SL_NO. Most checks only set bValidationStatus and keep going, so one
        /// call can report many errors. DB lookup failures and the guard checks return early.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateTaskRule(DataSet oDsInput)
        {
            // Opens the diagnostic trace for this method. The matching DLLMethodEnd call sits in
            // the finally block, so it also runs after each early return and after the catch.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Every helper built in this method takes moBaton by reference, so all of them add to
            // the same message list that the caller reads afterwards.
            CDBManager oDbManager = new CDBManager(ref moBaton);
            CCustomProperties oCusProperties = null;
            // Starts as DefaultError. Only the final success branch changes it, so every early
            // return and the catch path hand back DefaultError without any further assignment.
            CEnumerator.ReturnCode udt_eReturn = CEnumerator.ReturnCode.DefaultError;
            DataSet oDsBuisnessValidation = null;
            DataRow[] orDrRuleType = null;
            DataSet oDsRuleMaxSave = null;
            DataSet oDsPropertySave = null;
            DataSet oDsTaskRuleProgress = null;
            DataRow[] oDrRule = null;
            // A one-way accumulator. Checks only ever set it to false and nothing sets it back to
            // true. The final return code depends on it alone.
            bool bValidationStatus = true;
            // Not a flag despite its name: it holds the comma-separated Rule ids collected from
            // the input. Its emptiness decides whether the count and duplicate queries are added
            // to the batch.
            string IsRulesExist = string.Empty;
            List<string> oQueryList = null;
            List<string> oParamList = null;
            // Reused for two purposes: the parameter pair of message 612 and the exception text in
            // the catch. The finally block clears it.
            List<string> lstMessage;
            // Collects quoted descriptions of measurement items whose parent is not an acceptable
            // stored rule. After the loop they go into message 250 as one parameter.
            string strParentRuleDes = string.Empty;

            //Date localizitaion
            string strServerDateFormat = string.Empty;
            // Both dates keep their default value until the task date query parses them. The
            // bIsValid flags, not these values, decide whether the window checks run.
            DateTime dtStartDate = new DateTime();
            DateTime dtEndDate = new DateTime();
            bool bIsValidStartDate = false;
            bool bIsValidEndDate = false;

            //Validation Variables
            bool bRuleDescriptionAlreadyExist = false;
            // These flags are raised inside the row loop. Each becomes a single message after the
            // loop, so many bad rows produce one message per kind, not one per row.
            bool bCompletionPercValidate = false;
            bool bEarnedValueValidate = false;
            bool bIsSummaryMilestone = false;
            bool bRuleDescriptionNullParent = false;           
            bool bForecastValueValidate = false;
            bool bForecastValueAgainstParent = false;
            bool bCustPlannedValueValidate = false;
            bool bProgressTypeNull = false;
            bool bOrderholdandorder = false;
            bool bIsQuantityOrLump = false;
            bool bIsInvalidLump = false;
            bool bIsInvalidEVlump = false;
            bool bForecastValuePercValidate = false;
            bool bForecastValuelump = false;

            //Variables for validating BMI
            string strProgressMeasuredType = string.Empty;
            // Description of the current row, passed to FillProcessDetails so that each
            // PROCESS_DETAILS entry names the row it belongs to. It is blank when the row has no
            // description.
            string strTaskRuleDes = string.Empty;
            string strStoredRuleDes = string.Empty;
            // Planned value of a Lump item's parent, read either from the stored sub-target or
            // from the parent row in this batch. Only a positive value replaces dPlannedQty.
            decimal dParentPlannedValue = 0;
            // Starts as the task's BUDGETED_QUANTITY and is replaced by a positive parent planned
            // value during the Lump checks. It is not reset between rows.
            decimal dPlannedQty = 0;  //Budgeted QTY from WBS
            decimal dTaskPlannedValue = 0; //PV of the current BMI
            decimal dTaskEarnedValue = 0; //EV of the task            
            decimal dTaskActualValue = 0; //Actual qty of the task
            // Earned value of the first batch row that names iRuleId as its parent. It is added
            // onto dTaskPlannedValue before the output comparison.
            decimal dChildBMIEarnedValue = 0;
            decimal dBudgetedQty = 0;
            decimal dcompletionPercentage = 0;
            decimal dEarnedValue = 0;
            // These four values frame one Quantity row's actual reading. The previous value
            // entered on the row, the stored maximum before its date, the next stored reading, and
            // the earned value recorded after it are all zeroed at the start of each Quantity row.
            decimal dPreviousPreviousActualQuantity = 0;
            decimal dMaxActualQuantity = 0;
            decimal dNextPreviousActulQuantity = 0;
            decimal dSumEarnedValue = 0;
            // SL_NO of a Lump item's parent. The value 1 selects the input comparison, a higher
            // value the output comparisons, and 0 (parent not found) falls through to the general
            // planned-value comparison.
            int iBMISlNo = 0;
            int iParentRuleId = 0;
            int iOutputRuleCount = 0;
            // -1 means no progress type has been found yet. A failed TryParse overwrites it with
            // 0, so an unparsable PROGRESS_VALUE_TYPE does not leave it at -1.
            int iProgressType = -1;
            // Progress type of the stored rule behind the first Rule row that has an id. It stays
            // -1 when no such row or stored rule exists, which turns off the mismatch and budget
            // checks.
            int iExistingValue = -1;
            string strErr = string.Empty;
            string strRuleDesValue = string.Empty;
            // RULE_ID returned by the planned-value lookup. It selects which batch child's earned
            // value is added to the planned value, and it stays -1 until a lookup returns a row.
            int iRuleId = -1;
            int iSlNo = -1;
            bool bRevenueInput = false;
            bool bSkipCustomProperty = false;
            // Per-GENO_KEY setting read from DP_LEVEL_TASK. It decides whether custom properties
            // are checked on every BMI or Rule row or only on rows that carry an actual finish
            // date.
            int iTaskProgressValidateCustomPropertyOnlyOnRuleClosure = -1;
            int iTaskRuleId = -1;
            int iOrderId = -1;
            // Order-level setting from ORDER_MASTER. Only when it equals BLOCK does the per-row
            // completion percentage window check for Percentage measurement items run.
            int BlockActualProgressGreaterThanSubsequentRule = -1;
            DataSet oDsCompletionPercentage = null;
            // Bounds of the completion percentage window, read once before the loop. Both default
            // to 0, and bHasCompletionPercentage records whether the first bound was found.
            decimal dMaxCompletionPercentage = 0;
            decimal dMinCompletionPercentage = 0;
            bool bHasCompletionPercentage = false;
            // Provides the escaping used in filter expressions, the server date formatting and
            // FillProcessDetails, which writes the per-row entries into PROCESS_DETAILS.
            CTools oTools = new CTools(ref moBaton);
            //Business logic validation
            try
            {
                // Everything below sits inside one try block, so any exception from a missing
                // table, a missing column or a bad conversion is turned into a generic message.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DLLMethod);

                // At least two tables are required because INPUT_MAIN and INPUT_RULE_CREATE are
                // read by name below. A missing input fails at once with no further checks.
                if ((oDsInput == null) || (oDsInput.Tables.Count < 2))
                {
                    // Reported as TaskManager message 2 with no parameters. Returning here skips
                    // every other lookup, so no PROCESS_DETAILS entry is written for this case.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                , 2
                                                , null
                                                , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                , CEnumerator.ReturnCode.DefaultError, null);
                    return udt_eReturn;
                }                              
                // TryParse leaves iTaskID at 0 on bad input, so every later lookup runs against
                // task 0 rather than failing here.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out int iTaskID);
                // The process id is used only to tag PROCESS_DETAILS entries through
                // FillProcessDetails. It never takes part in a query.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out int iProcessId);               
                // Replaces the manager built at declaration with a fresh one on the same baton.
                // All queries below go through this instance.
                oDbManager = new CDBManager(ref moBaton);
                // Only rows of type Rule take part in the duplicate-id and rule-count checks.
                // Measurement item rows are left out of IsRulesExist.
                orDrRuleType = oDsInput.Tables["INPUT_RULE_CREATE"].Select("RULE_TYPE = " + (int)CEnumerator.TaskRule.RuleType.Rule);
                for (int iLoop = 0; iLoop < orDrRuleType.Length; iLoop++)
                {
                    // Rule rows whose RULE_ID does not parse are skipped, so they are never
                    // checked for duplicates or counted against the rule master.
                    if (!int.TryParse(orDrRuleType[iLoop]["RULE_ID"].ToString(), out int iExistingRuleId))
                        continue;

                    // Builds a comma-separated id list for the SQL filter. For example, ids 4, 9
                    // and 12 give "4,9,12". If it stays empty, the duplicate and count queries are
                    // not added.
                    if (IsRulesExist.Length == 0)
                        IsRulesExist = iExistingRuleId.ToString();
                    else
                        IsRulesExist = IsRulesExist + "," + iExistingRuleId.ToString();
                }

                oParamList = new List<string>();
                oParamList.Add(iTaskID.ToString());
                // Loads the task header row by task id. Its first row supplies the summary flag,
                // parent, planning mode, actual editing mode, GENO_KEY, budgeted quantity, order
                // id and progress type used by all later checks.
                oDsTaskRuleProgress = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TaskManager, CSQLBank.Functions.TaskRuleGetProgessType, oParamList), false);

                // The task header row is mandatory. Without it the progress type, summary flag,
                // order and GENO_KEY are unknown, so the method stops.
                if ((oDsTaskRuleProgress == null) || (oDsTaskRuleProgress.Tables.Count < 1) || (oDsTaskRuleProgress.Tables[0].Rows.Count < 1))
                {
                    bValidationStatus = false;
                    // Process module message 26 is used both for a missing task header and for a
                    // failed business validation query. A caller cannot tell the two cases apart
                    // from the message alone.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Process
                                , 26
                                , null
                                , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                , CEnumerator.ReturnCode.DefaultError, null);
                    return udt_eReturn;
                }
                else
                {
                    // Each header value goes through TryParse, so an empty or null column reads as
                    // 0 instead of throwing.
                    int.TryParse(oDsTaskRuleProgress.Tables[0].Rows[0]["IS_SUMMARY"].ToString(), out int isSummary);
                    int.TryParse(oDsTaskRuleProgress.Tables[0].Rows[0]["PARENT_ID"].ToString(), out int iParentId);
                    int.TryParse(oDsTaskRuleProgress.Tables[0].Rows[0]["PLANNING_MODE"].ToString(), out int iPlaningMode);
                    int.TryParse(oDsTaskRuleProgress.Tables[0].Rows[0]["EDIT_ACTUAL"].ToString(), out int iEditActual);
                    // GENO_KEY selects the DP_LEVEL_TASK setting and is also the object id under
                    // which custom properties are read and validated for every row.
                    int.TryParse(oDsTaskRuleProgress.Tables[0].Rows[0]["GENO_KEY"].ToString(), out int genoKey);
                    decimal.TryParse(oDsTaskRuleProgress.Tables[0].Rows[0]["BUDGETED_QUANTITY"].ToString(), out dPlannedQty);
                    // The order id selects the ORDER_MASTER setting read before the loop. An empty
                    // ORDER_ID becomes 0 and is queried as such.
                    int.TryParse(oDsTaskRuleProgress.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                    // bProgressTypeNull is set when the task has a progress type, despite its
                    // name. That makes the task's own type take precedence over the one derived
                    // from an existing rule further down.
                    if (oDsTaskRuleProgress.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString().Length > 0)
                    {
                        bProgressTypeNull = true;
                        // On a non-numeric value TryParse writes 0, so the type then depends on
                        // whether 0 is a defined ProgressMeasuredIn value.
                        int.TryParse(oDsTaskRuleProgress.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressType);
                        // Quantity and Lump share the wide 0..10,000,000 range checks below. Every
                        // other type is held to 0..100.
                        if (iProgressType == (int)CEnumerator.Task.ProgressMeasuredIn.Quantity || iProgressType == (int)CEnumerator.Task.ProgressMeasuredIn.Lump)
                        {
                            bIsQuantityOrLump = true;
                        }
                    }

                    // A summary task cannot receive Rule rows. The check only records the error
                    // and does not stop, so the rest of the checks still run.
                    if (isSummary == (int)CEnumerator.Task.TaskType.SummaryTask && orDrRuleType.Length > 0)
                    {
                        // Rejects any Rule row on a summary task. Measurement item rows are not
                        // counted here, because orDrRuleType holds only Rule rows.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                            , 193
                            , null
                            , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                            , CEnumerator.ReturnCode.DefaultError, null);
                        bValidationStatus = false;
                    }
                    // This check looks only at the task header, not at the input rows. A summary
                    // task under manual planning with lump percentage editing is rejected even for
                    // an empty batch.
                    if (isSummary == (int)CEnumerator.Task.TaskType.SummaryTask && iPlaningMode == (int)CEnumerator.Task.PlanningMode.ManualPlanning && iEditActual == (int)CEnumerator.Task.ActualEditing.LumpProgressPercentage)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                               , 359
                               , null
                               , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                               , CEnumerator.ReturnCode.DefaultError, null);
                        bValidationStatus = false;
                    }

                    oQueryList = new List<string>();
                    oParamList = new List<string>();
                    // The task id is the single parameter of the stored rule query. The resulting
                    // table is always the first one in the returned set.
                    oParamList.Add(iTaskID.ToString());
                    // The result table is renamed RULE_INFO. It lists every rule already stored on
                    // the task and is used for name clashes and parent lookups.
                    oQueryList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TaskManager, CSQLBank.Functions.GetAllTaskRules, oParamList), "RULE_ID,RULE_DESCRIPTION,RULE_TYPE,PARENT_RULE_ID"));

                    // These two queries are added only when there are rule ids. That makes the
                    // result set's shape depend on the input: table 1 is the rule count and table
                    // 2 is the duplicate check.
                    if (IsRulesExist.Length > 0)
                    {
                        // Both extra queries take the same single parameter, the id list text, for
                        // example "4,9,12", which is spliced into their SQL.
                        oParamList = new List<string>();
                        oParamList.Add(IsRulesExist);
                        oQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Rule, CSQLBank.Functions.GetRuleCount, oParamList));
                        oQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TaskManager, CSQLBank.Functions.ValidateCheckDuplicateTaskRuleId, oParamList));
                    }
                    // Runs all queued queries in one call. The code then reads the results by
                    // position, relying on one table per query in the order they were added.
                    oDsBuisnessValidation = oDbManager.GetData(oQueryList, false);
                    if ((oDsBuisnessValidation == null) || (oDsBuisnessValidation.Tables.Count < 1))
                    {
                        bValidationStatus = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Process
                                    , 26
                                    , null
                                    , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                    , CEnumerator.ReturnCode.DefaultError, null);
                        return udt_eReturn;
                    }
                    else
                    {
                        // Renaming lets the later filters refer to RULE_INFO by name instead of by
                        // index.
                        oDsBuisnessValidation.Tables[0].TableName = "RULE_INFO";
                        // The second table is named RULE_COUNT_INFO only when the extra queries
                        // were issued. When it is absent, the count check below is skipped.
                        if ((IsRulesExist.Length > 0) && (oDsBuisnessValidation.Tables.Count > 1))
                        {
                            oDsBuisnessValidation.Tables[1].TableName = "RULE_COUNT_INFO";
                        }
                    }

                    //Validate rule description exist
                    DataTable dtRuleNameExisting = oDsInput.Tables["INPUT_RULE_CREATE"].DefaultView.ToTable(false, "RULE_ID,RULE_DESCRIPTION,RULE_TYPE,PARENT_RULE_ID".Split(new char[] { ',' }));
                    if (IsRulesExist.Length > 0)
                    {
                        // Table 2 comes from ValidateCheckDuplicateTaskRuleId. Any CNT above 1
                        // means a rule id appears more than once.
                        if (oDsBuisnessValidation != null && oDsBuisnessValidation.Tables.Count > 2 && oDsBuisnessValidation.Tables[2].Rows.Count > 0)
                        {
                            // Only the existence of a row with CNT above 1 matters. The message
                            // does not name which id repeats.
                            DataRow[] arrDuplicateRuleRows = oDsBuisnessValidation.Tables[2].Select("CNT > 1");
                            if (arrDuplicateRuleRows.Length > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                        , 325
                                                        , null
                                                        , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                        , CEnumerator.ReturnCode.DefaultError, null);
                                bValidationStatus = false;
                            }
                        }
                    }

                    // Every input row with a description, of any type, is checked against names
                    // already stored on the task. Any match raises one combined message.
                    for (int iLoop = 0; iLoop < dtRuleNameExisting.Rows.Count; iLoop++)
                    {
                        // Cleared so that a row with an empty description leaves no match from the
                        // previous row behind.
                        oDrRule = null;

                        // Rows with an empty description are not compared. Two rows in the same
                        // batch with the same description are not compared with each other; only
                        // names already stored on the task are.
                        if ((dtRuleNameExisting.Rows[iLoop]["RULE_DESCRIPTION"].ToString().Length != 0))
                        {
                            // CompileSQL is applied so that a quote inside the description does
                            // not break the DataTable filter expression.
                            oDrRule = oDsBuisnessValidation.Tables["RULE_INFO"].Select("RULE_DESCRIPTION = '" + oTools.CompileSQL(dtRuleNameExisting.Rows[iLoop]["RULE_DESCRIPTION"].ToString()) + "'");

                            if (oDrRule.Length > 0)
                            {
                                bRuleDescriptionAlreadyExist = true;
                            }
                        }
                    } 

                    if (bRuleDescriptionAlreadyExist == true)
                    {
                        // TaskManager message 29 is added once however many rows clash, and no
                        // PROCESS_DETAILS entry is written for this check.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                        , 29
                                                        , null
                                                        , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                        , CEnumerator.ReturnCode.DefaultError, null);
                        bValidationStatus = false;
                    }

                    if (IsRulesExist.Length > 0)
                    {
                        if (oDsBuisnessValidation.Tables.Contains("RULE_COUNT_INFO"))
                        {
                            // Only the first row of RULE_COUNT_INFO is read, so the query is
                            // expected to return a single total.
                            int.TryParse(oDsBuisnessValidation.Tables["RULE_COUNT_INFO"].Rows[0]["CNT"].ToString(), out int iTaskRuleCount);

                            // The number of Rule rows must equal the count the rule master returns
                            // for the same ids. A difference means some ids are missing or
                            // repeated.
                            if (oDsInput.Tables["INPUT_RULE_CREATE"].Select("RULE_TYPE = " + (int)CEnumerator.TaskRule.RuleType.Rule).Length != iTaskRuleCount)
                            {
                                // TaskManager message 68 is added once and names no ids.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                        , 68
                                                        , null
                                                        , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                        , CEnumerator.ReturnCode.DefaultError, null);
                                bValidationStatus = false;
                            }
                        }
                    }
                    oQueryList = new List<string>();
                    oParamList = new List<string>();
                    oParamList.Add(iTaskID.ToString());
                    DataSet oDsDates = new DataSet();
                    // Only START_DATE and END_DATE are kept from the task date query. When the
                    // query returns nothing, both window checks are skipped.
                    oQueryList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TaskManager, CSQLBank.Functions.GetTaskDates, oParamList), "START_DATE,END_DATE"));
                    oDsDates = new DataSet();
                    oDsDates = oDbManager.GetData(oQueryList, false);

                    if ((oDsDates != null) && (oDsDates.Tables.Count > 0) && (oDsDates.Tables[0].Rows.Count > 0))
                    {
                        // When either task date fails to parse, the matching window check is
                        // skipped. Rows then pass that bound unchecked.
                        if (DateTime.TryParse(oDsDates.Tables[0].Rows[0]["START_DATE"].ToString(), out dtStartDate))
                        {
                            bIsValidStartDate = true;
                        }
                        if (DateTime.TryParse(oDsDates.Tables[0].Rows[0]["END_DATE"].ToString(), out dtEndDate))
                        {
                            bIsValidEndDate = true;
                        }
                    }
                    //Date validation Start
                    if (bIsValidStartDate)
                    {
                        // The task start is formatted in the server date format because the Select
                        // filter compares the date columns against a string literal.
                        strServerDateFormat = oTools.ManageDateFormat(dtStartDate, true);

                        // Any finish date earlier than the task start is rejected. ACT_FINISH_DATE
                        // appears twice in the filter with no effect on the result.
                        DataRow[] orDrDates = oDsInput.Tables["INPUT_RULE_CREATE"].Select(
                                                                "FORECAST_FINISH_DATE < '"
                                                                + strServerDateFormat
                                                                + "' OR PLAN_FINISH_DATE < '"
                                                                + strServerDateFormat
                                                                + "' OR ACT_FINISH_DATE < '"
                                                                + strServerDateFormat
                                                                + "'"
                                                                + "OR ACT_FINISH_DATE < '"
                                                                + strServerDateFormat
                                                                + "'"
                                                                + " OR EARLY_FINISH_DATE < '" + strServerDateFormat + "'"
                                                                + " OR LATE_FINISH_DATE < '" + strServerDateFormat + "'"
                                                                );

                        // TaskManager message 27 is added once for the batch, however many rows or
                        // date columns are early. No PROCESS_DETAILS entry is written.
                        if (orDrDates.Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                            , 27
                                                            , null
                                                            , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                            , CEnumerator.ReturnCode.DefaultError, null);
                            bValidationStatus = false;
                        }
                        // An actual finish before the task start raises its own message as well.
                        // Such a row gets both message 27 and message 220.
                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Select(
                                                                "ACT_FINISH_DATE < '"
                                                                + strServerDateFormat + "'").Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                            , 220
                                                            , null
                                                            , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                            , CEnumerator.ReturnCode.DefaultError, null);
                            bValidationStatus = false;
                        }
                    }
                    if (bIsValidEndDate)
                    {
                        // The end bound is formatted the same way as the start bound and reuses
                        // strServerDateFormat, so this formatting must come after the start check
                        // is finished.
                        strServerDateFormat = oTools.ManageDateFormat(dtEndDate, true);

                        // Against the task end, only forecast, plan, early and late finish dates
                        // are checked. An actual finish may be later than the task end; it is
                        // limited to today instead.
                        DataRow[] orDrDates = oDsInput.Tables["INPUT_RULE_CREATE"].Select(
                                                                "FORECAST_FINISH_DATE > '"
                                                                + strServerDateFormat
                                                                + "' OR PLAN_FINISH_DATE > '"
                                                                + strServerDateFormat
                                                                + "'"
                                                                + " OR EARLY_FINISH_DATE > '" + strServerDateFormat + "'"
                                                                + " OR LATE_FINISH_DATE > '" + strServerDateFormat + "'"
                                                                );

                        // TaskManager message 28 is added once for any late forecast, plan, early
                        // or late finish date.
                        if (orDrDates.Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                            , 28
                                                            , null
                                                            , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                            , CEnumerator.ReturnCode.DefaultError, null);
                            bValidationStatus = false;
                        }
                    }

                    // Rows with an empty actual finish are filtered out first. Converting an empty
                    // value to DateTime in the filter below would otherwise throw.
                    DataRow[] orDrDateAct = oDsInput.Tables["INPUT_RULE_CREATE"].Select("LEN(CONVERT(ACT_FINISH_DATE, 'System.String')) > 0");
                    if ((orDrDateAct != null) && (orDrDateAct.Length != 0))
                    {
                        DataSet dsDateFilter = new DataSet();
                        // The matching rows are merged into a fresh DataSet, so the table keeps
                        // the name INPUT_RULE_CREATE for the lookup below.
                        dsDateFilter.Merge(orDrDateAct);

                        // An actual finish can be at most today at 23:59. Any later value is in
                        // the future and is rejected.
                        if (dsDateFilter.Tables["INPUT_RULE_CREATE"].Select("CONVERT(ACT_FINISH_DATE,'System.DateTime') > CONVERT('" + DateTime.Now.ToString("yyyy/MM/dd 23:59") + "','System.DateTime')").Length > 0)
                        {
                            // TaskManager message 189 is added once for the batch.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                            , 189
                                            , null
                                            , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                             , CEnumerator.ReturnCode.DefaultError, null);
                            bValidationStatus = false;
                        }
                    }
                    //End Date validation
                    DataRow[] orDrRuleId = oDsInput.Tables["INPUT_RULE_CREATE"].Select("ISNULL(RULE_ID,0) <> 0 AND RULE_TYPE =" + (int)CEnumerator.TaskRule.RuleType.Rule);
                    if ((orDrRuleId != null) && (orDrRuleId.Length != 0))
                    {
                        oParamList = new List<string>();
                        // Only the first such row's stored rule is read. Other Rule rows in the
                        // batch are assumed to share its progress type and are not looked up.
                        int.TryParse(orDrRuleId[0]["RULE_ID"].ToString(), out int iFirstRuleId);
                        oParamList.Add(iFirstRuleId.ToString());
                        oDsRuleMaxSave = new DataSet();
                        // Reads the stored rule from the rule master. Its PROGRESS_VALUE_TYPE
                        // becomes iExistingValue.
                        oDsRuleMaxSave = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Rule, CSQLBank.Functions.GetTaskRule, oParamList), false);

                        if ((oDsRuleMaxSave != null) && (oDsRuleMaxSave.Tables.Count > 0) && (oDsRuleMaxSave.Tables[0].Rows.Count > 0))
                        {
                            int.TryParse(oDsRuleMaxSave.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iExistingValue);
                            // The stored rule's type can widen the value ranges below even when
                            // the task's own type is Percentage, because bIsQuantityOrLump is only
                            // ever set, never cleared.
                            if (iExistingValue == (int)CEnumerator.Task.ProgressMeasuredIn.Quantity || iExistingValue == (int)CEnumerator.Task.ProgressMeasuredIn.Lump)
                            {
                                bIsQuantityOrLump = true;
                            }
                            // The task's own progress type wins. The stored rule's type only fills
                            // in when the task has none.
                            if (!bProgressTypeNull)
                            {
                                iProgressType = iExistingValue;
                            }
                        }
                    }
                    // If the task has no type and no existing rule supplies one, iProgressType
                    // stays at -1 and fails this check. The type-specific checks in the else
                    // branch are then skipped.
                    if (!Enum.IsDefined(typeof(CEnumerator.Task.ProgressMeasuredIn), iProgressType))
                    {
                        bValidationStatus = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                    , 286
                                                    , null
                                                    , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                    , CEnumerator.ReturnCode.DefaultError, null);
                    }
                    else if (oDsBuisnessValidation != null &&
                                oDsBuisnessValidation.Tables.Count > 0
                                && oDsBuisnessValidation.Tables.Contains("RULE_INFO"))
                    {
                        //Check the RULE_TYPE for EDITACTUAL
                        if ((orDrRuleId != null) && (orDrRuleId.Length != 0))
                        {
                            // A rule already measured in one unit cannot be reused on a task
                            // measured in another. bOrderholdandorder also suppresses the budget
                            // check below.
                            if (iExistingValue != -1 && iExistingValue != iProgressType)
                            {
                                // Raising bOrderholdandorder here keeps the budgeted quantity
                                // check from running on top of the type mismatch.
                                bValidationStatus = false;
                                bOrderholdandorder = true;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                                        , 288
                                                                        , null
                                                                        , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                                        , CEnumerator.ReturnCode.DefaultError, null);
                            }
                        }

                        // Only the default arm does any work. Percentage and Quantity tasks pass
                        // through unchanged.
                        switch (iProgressType)
                        {
                            case (int)CEnumerator.Task.ProgressMeasuredIn.Percentage:                               
                                break;

                            case (int)CEnumerator.Task.ProgressMeasuredIn.Quantity:                                                    
                                break;

                            // For types other than Percentage and Quantity, an existing task rule
                            // combined with a stored measurement item that has no parent is
                            // rejected.
                            default:                                
                                //if Task RuleType = "Task Rule" is exists and RuleType = "BMI"and Parentrule = 0 , 
                                //Progress Value Type != Milestone(%), show message – Empty parent rule is not allowed when rule type quantity is selected.
                                if (oDsBuisnessValidation.Tables["RULE_INFO"].Select("RULE_TYPE=0").Length > 0 && oDsBuisnessValidation.Tables["RULE_INFO"].Select("RULE_TYPE=1 AND ISNULL(PARENT_RULE_ID,0)= 0").Length > 0)
                                {
                                    bValidationStatus = false;

                                    // TaskManager message 287 is added once and gets no
                                    // PROCESS_DETAILS entry.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                        , 287
                                                        , null
                                                        , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                        , CEnumerator.ReturnCode.DefaultError, null);
                                }
                                break;
                        }
                        //BudgetedQty validation (Planned value)
                        if (iExistingValue == (int)CEnumerator.Task.ProgressMeasuredIn.Percentage && !bOrderholdandorder)
                        {
                            oDsRuleMaxSave = new DataSet();
                            // MakeParm adds a TASK_ID exact-match filter to a fresh parameter
                            // DataSet that GetFieldValue then uses.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDsRuleMaxSave, "TASK_ID",CEnumerator.DBManager.DataTypes.Number, iTaskID.ToString(),
                                                                    CEnumerator.DBManager.DBOperators.ExactMatching);
                            // Example: a budgeted quantity of 0 passes, while 500 raises message
                            // 261. If the read returns DefaultError, the check is skipped rather
                            // than failing.
                            if (oDbManager.GetFieldValue<decimal>("WBS_DETAILS", "BUDGETED_QUANTITY", ref dBudgetedQty, oDsRuleMaxSave) !=
                                    CEnumerator.ReturnCode.DefaultError && dBudgetedQty > 0)
                            {
                                bValidationStatus = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                        , 261
                                                        , null
                                                        , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                        , CEnumerator.ReturnCode.DefaultError, null);
                            }

                        }
                    }
                    oDsRuleMaxSave = new DataSet();
                    // The custom property setting is keyed by GENO_KEY, taken from the task header
                    // read earlier.
                    CSQLManager.MakeParm(ref oDsRuleMaxSave, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number, genoKey.ToString(),
                                                                       CEnumerator.DBManager.DBOperators.ExactMatching);

                    // The closure-only custom property setting is per GENO_KEY. If it cannot be
                    // read, the method aborts before any row checks.
                    if (oDbManager.GetFieldValue<int>("DP_LEVEL_TASK", "VALIDATE_CUST_PROPERTY_ONLY_ON_RULE_CLOSURE", ref iTaskProgressValidateCustomPropertyOnlyOnRuleClosure, oDsRuleMaxSave)
                                                                       != CEnumerator.ReturnCode.Success)
                    {
                        // TaskManager message 515 is added before the early return. None of the
                        // per-row checks run.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                            , 515
                                                            , null
                                                            , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                            , CEnumerator.ReturnCode.DefaultError, null);

                        return udt_eReturn;
                    }

                    // SKIP_TASK_RULE_CUSTOM_PROPERTY is optional. Only the exact string "1" turns
                    // the custom property checks off.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_TASK_RULE_CUSTOM_PROPERTY")
                        && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_TASK_RULE_CUSTOM_PROPERTY"].ToString().Equals("1"))
                    {
                        bSkipCustomProperty = true;
                    }
                    oDsRuleMaxSave = new DataSet();
                    // An order id that did not parse is queried as 0.
                    CSQLManager.MakeParm(ref oDsRuleMaxSave, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, iOrderId.ToString(),
                                                                       CEnumerator.DBManager.DBOperators.ExactMatching);

                    // This order-level setting enables the progress-order check. If it cannot be
                    // read, the method returns DefaultError without adding a message of its own.
                    if (oDbManager.GetFieldValue<int>("ORDER_MASTER", "BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE", ref BlockActualProgressGreaterThanSubsequentRule, oDsRuleMaxSave)
                                                                       != CEnumerator.ReturnCode.Success)
                    {
                        // Unlike the other early exits, this one adds no message. The caller sees
                        // DefaultError together with whatever messages earlier checks left.
                        return udt_eReturn;
                    }
                    oParamList = new List<string>();
                    oParamList.Add(iTaskID.ToString());
                    oQueryList = new List<string>();
                    // Both queries use the task id alone. Their first rows give the two bounds
                    // used by the completion percentage window check in the loop.
                    oQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TaskManager, CSQLBank.Functions.TaskRuleGetLastRuleCompletionPercentage, oParamList));
                    oQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TaskManager, CSQLBank.Functions.TaskRuleGetMaxLastRuleCompletionPercentage, oParamList));
                    oDsCompletionPercentage = new DataSet();
                    oDsCompletionPercentage = oDbManager.GetData(oQueryList, false);
                    // Table 0 supplies dMaxCompletionPercentage and table 1 supplies
                    // dMinCompletionPercentage. Both stay at 0 when there are no rows.
                    if ((oDsCompletionPercentage != null) && (oDsCompletionPercentage.Tables.Count > 0) && (oDsCompletionPercentage.Tables[0].Rows.Count > 0))
                    {
                        decimal.TryParse(oDsCompletionPercentage.Tables[0].Rows[0]["COMPLETION_PERCENTAGE"].ToString(), out dMaxCompletionPercentage);
                        // Only the first table sets this flag. A missing second table leaves the
                        // lower bound at 0 without turning the window check off.
                        bHasCompletionPercentage = true;
                    }
                    if ((oDsCompletionPercentage != null) && (oDsCompletionPercentage.Tables.Count > 1) && (oDsCompletionPercentage.Tables[1].Rows.Count > 0))
                    {
                        decimal.TryParse(oDsCompletionPercentage.Tables[1].Rows[0]["COMPLETION_PERCENTAGE"].ToString(), out dMinCompletionPercentage);
                    }

                    // Per-row checks. Some add their message straight away along with a
                    // PROCESS_DETAILS entry. Others only set a flag, and a single combined message
                    // is added after the loop.
                    for (int iLoop = 0; iLoop < oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count; iLoop++)
                    {
                        // Every PROCESS_DETAILS entry written in the loop uses this same label,
                        // whatever the check was.
                        strProgressMeasuredType = "Task Rule create";
                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_DESCRIPTION"].ToString().Length > 0)
                        {
                            // Used only as the name passed to FillProcessDetails. The collected
                            // message lists read RULE_DESCRIPTION directly.
                            strTaskRuleDes = oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_DESCRIPTION"].ToString();
                        }
                        else
                        {
                            strTaskRuleDes = "";
                        }
                        // iSlNo ties PROCESS_DETAILS entries back to this input row. It is
                        // overwritten further down for the custom property check.
                        int.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["SL_NO"].ToString(), out iSlNo);

                        // The parent checks run only for rows whose PARENT_RULE_ID text is not
                        // empty and whose RULE_TYPE text equals the BMI value's integer text.
                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["PARENT_RULE_ID"].ToString().Length > 0)
                        {
                            // The comparison is on strings, so a RULE_TYPE value formatted
                            // differently from the enum's integer text does not enter this block.
                            if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_TYPE"].ToString().Equals((int)CEnumerator.TaskRule.RuleType.BMI + ""))
                            {
                                #region ParentRule Validations Begin

                                // The parent must be a stored top-level rule, meaning it has no
                                // parent of its own. The string concatenation leaves no space
                                // before AND, so the expression reads "nAND".
                                if (oDsBuisnessValidation != null && oDsBuisnessValidation.Tables.Count > 0
                                                && oDsBuisnessValidation.Tables.Contains("RULE_INFO")
                                                && oDsBuisnessValidation.Tables["RULE_INFO"].Select("RULE_ID=" + Convert.ToInt32(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["PARENT_RULE_ID"].ToString()) + "AND ISNULL(PARENT_RULE_ID,0)= 0").Length == 0)
                                {
                                    // orDrDateAct is reused here as a scratch array. It is cleared
                                    // so that a non-Lump task never reuses rows from an earlier
                                    // lookup.
                                    orDrDateAct = null;
                                    // For Lump tasks, a parent that is being created in this same
                                    // batch is also accepted.
                                    if (iProgressType == (int)CEnumerator.Task.ProgressMeasuredIn.Lump)
                                    {
                                        // The parent id text is placed into the filter unquoted,
                                        // so it must be numeric for the expression to parse.
                                        orDrDateAct = oDsInput.Tables["INPUT_RULE_CREATE"].Select("RULE_ID = " + oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["PARENT_RULE_ID"].ToString());
                                    }
                                    if ((orDrDateAct == null) || (orDrDateAct.Length == 0))
                                    {
                                        // Raised for each failing row. Rows without a description
                                        // still set it and end up only in the fallback message
                                        // 312.
                                        bRuleDescriptionNullParent = true;
                                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_DESCRIPTION"].ToString().Length > 0)
                                        {
                                            // The offending descriptions are collected as a quoted
                                            // list, for example 'A', 'B', and reported once as
                                            // message 250 after the loop.
                                            if (strParentRuleDes.Equals(string.Empty))
                                            {
                                                // Example: failing rows described A and B give 'A',
                                                // 'B' as the single message parameter.
                                                strParentRuleDes = "'" + oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_DESCRIPTION"].ToString() + "'";
                                            }
                                            else
                                            {
                                                strParentRuleDes = strParentRuleDes + ", '" + oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_DESCRIPTION"].ToString() + "'";
                                            }

                                        }
                                        bValidationStatus = false;
                                    }
                                }

                                // Under Percentage, no measurement item may have a parent. This
                                // flag ends up as message 281 or 313.
                                if (iProgressType == (int)CEnumerator.Task.ProgressMeasuredIn.Percentage)
                                {
                                    // Raised for every parented measurement item on a Percentage
                                    // task, whether or not its parent was found above.
                                    bForecastValueValidate = true;
                                    if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_DESCRIPTION"].ToString().Length > 0)
                                    {
                                        if (strRuleDesValue.Equals(string.Empty))
                                        {
                                            strRuleDesValue = "'" + oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_DESCRIPTION"].ToString() + "'";
                                        }
                                        else
                                        {
                                            strRuleDesValue = strRuleDesValue + ", '" + oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_DESCRIPTION"].ToString() + "'";
                                        }

                                    }
                                    // This Percentage rejection does not write a PROCESS_DETAILS
                                    // entry. It is reported only through the combined message
                                    // after the loop.
                                    bValidationStatus = false;
                                }

                                // Lump measurement items are held within their parent's planned
                                // quantity. The limit comes from the stored sub-target first and
                                // falls back to the parent row in this batch.
                                if (iProgressType == (int)CEnumerator.Task.ProgressMeasuredIn.Lump)
                                {
                                    // Cleared per row so the earned value of one row's batch child
                                    // is not carried into the next row's planned value.
                                    dChildBMIEarnedValue = 0;
                                    oDsPropertySave = new DataSet();

                                    //Checking the PV of Total BMIs in task
                                    oQueryList = new List<string>();
                                    oParamList = new List<string>();
                                    oParamList.Add(iTaskID.ToString());
                                    oParamList.Add(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["PARENT_RULE_ID"].ToString());
                                    // Looks up the stored sub-target entry for this task and
                                    // parent. It returns the parent's SL_NO and PLANNED_VALUE.
                                    oQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TaskManager, CSQLBank.Functions.GetParentPlannedValueIOValidation, oParamList));
                                    DataSet quantity = oDbManager.GetData(oQueryList, false);

                                    if ((quantity != null) && (quantity.Tables.Count > 0) && (quantity.Tables[0].Rows.Count > 0))
                                    {
                                        // A missing or non-numeric SL_NO gives 0, which later
                                        // sends the row to the general planned-value comparison.
                                        int.TryParse(quantity.Tables[0].Rows[0]["SL_NO"].ToString(), out iBMISlNo);
                                        decimal.TryParse(quantity.Tables[0].Rows[0]["PLANNED_VALUE"].ToString(), out dParentPlannedValue);
                                        // A parent planned value of 0 or less keeps the task's
                                        // BUDGETED_QUANTITY as the limit.
                                        if (dParentPlannedValue > 0)
                                            dPlannedQty = dParentPlannedValue;
                                    }
                                    else if ((quantity != null) && (quantity.Tables.Count > 0)) //IN CASE THERE IS NO ENTRY IN THE SUB-TARGET TABLE
                                    {
                                        orDrDateAct = null;
                                        // With no stored sub-target row, the parent is looked for
                                        // among the batch rows with a matching RULE_ID. Only the
                                        // first match is used.
                                        orDrDateAct = oDsInput.Tables["INPUT_RULE_CREATE"].Select("RULE_ID = " + oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["PARENT_RULE_ID"].ToString());
                                        if ((orDrDateAct != null) && (orDrDateAct.Length > 0))
                                        {
                                            int.TryParse(orDrDateAct[0]["SL_NO"].ToString(), out iBMISlNo);
                                            decimal.TryParse(orDrDateAct[0]["PLANNED_VALUE"].ToString(), out dParentPlannedValue);

                                            // Example: a batch parent with planned value 200 makes
                                            // 200 the limit; a parent with 0 keeps whatever
                                            // dPlannedQty already held.
                                            if (dParentPlannedValue > 0) dPlannedQty = dParentPlannedValue;

                                        }
                                    }
                                    //Checking the PV of Task and BMI
                                    oQueryList = new List<string>();
                                    oParamList = new List<string>();
                                    oParamList.Add(iTaskID.ToString());
                                    // iBMISlNo tells the parent's position apart. SL_NO 1 is
                                    // treated as input and anything higher as output.
                                    oParamList.Add(iBMISlNo.ToString());
                                    // The query takes the task id and the parent's SL_NO. Its
                                    // ACTUAL_QUANTITY becomes dTaskPlannedValue. When no row comes
                                    // back, dTaskPlannedValue and iRuleId keep whatever they held
                                    // before.
                                    oQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TaskManager, CSQLBank.Functions.GetPlannedValueIOValidation, oParamList));
                                    DataSet ds = oDbManager.GetData(oQueryList, false);
                                    if ((ds != null) && (ds.Tables.Count > 0) && (ds.Tables[0].Rows.Count > 0))
                                    {
                                        decimal.TryParse(ds.Tables[0].Rows[0]["ACTUAL_QUANTITY"].ToString(), out dTaskPlannedValue);
                                        int.TryParse(ds.Tables[0].Rows[0]["RULE_ID"].ToString(), out iRuleId);
                                    }


                                    // dChildBMIEarnedValue is reset on every row, so this branch
                                    // always runs. It adds the earned value of the first batch row
                                    // whose parent is iRuleId to the planned value. If iRuleId was
                                    // never set it stays -1, no row matches, and nothing is added.
                                    if (dChildBMIEarnedValue <= 0)
                                    {
                                        orDrDateAct = null;
                                        // Only the first batch row that names iRuleId as its
                                        // parent contributes. Other children of the same rule are
                                        // not summed.
                                        orDrDateAct = oDsInput.Tables["INPUT_RULE_CREATE"].Select("PARENT_RULE_ID = " + iRuleId);
                                        if ((orDrDateAct != null) && (orDrDateAct.Length != 0))
                                        {
                                            decimal.TryParse(orDrDateAct[0]["EARNED_VALUE"].ToString(), out dChildBMIEarnedValue);
                                            dTaskPlannedValue = dTaskPlannedValue + dChildBMIEarnedValue;
                                        }
                                    }

                                    //checking the actual quantity of the parent BMI
                                    oQueryList = new List<string>();
                                    oParamList = new List<string>();
                                    oParamList.Add(iTaskID.ToString());
                                    oParamList.Add(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["PARENT_RULE_ID"].ToString());
                                    // Reads the parent's stored actual quantity by task and parent
                                    // id. It is the base that this row's earned value is added
                                    // onto.
                                    oQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TaskManager, CSQLBank.Functions.GetBMIActualQty, oParamList));
                                    oDsPropertySave = new DataSet();
                                    oDsPropertySave = oDbManager.GetData(oQueryList, false);

                                    if ((oDsPropertySave != null) && (oDsPropertySave.Tables.Count > 0) && (oDsPropertySave.Tables[0].Rows.Count > 0))
                                    {
                                        // If the query returns no row, dTaskActualValue keeps the
                                        // value from an earlier row, because it is not reset
                                        // inside the loop.
                                        decimal.TryParse(oDsPropertySave.Tables[0].Rows[0]["ACTUAL_QUANTITY"].ToString(), out dTaskActualValue);
                                    }

                                    // An empty or non-numeric EARNED_VALUE counts as 0, so such a
                                    // row only fails when the stored actual already exceeds the
                                    // limit.
                                    decimal.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["EARNED_VALUE"].ToString(), out dTaskEarnedValue);

                                    // With no positive planned quantity there is nothing to
                                    // measure against, and the row is rejected.
                                    if (dPlannedQty <= 0)
                                    {
                                        bValidationStatus = false;
                                        // TaskManager message 396. The entry just added to moBaton
                                        // is the one copied into PROCESS_DETAILS for this row's
                                        // SL_NO.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                                    , 396
                                                                    , null
                                                                    , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                                    , CEnumerator.ReturnCode.DefaultError, null);
                                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strProgressMeasuredType, CEnumerator.Objects.TaskRule, iSlNo, strTaskRuleDes, CEnumerator.ReturnCode.DefaultError, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);

                                    }
                                    else if (iBMISlNo == 1)
                                    {  //meaning it is input
                                        // For an input item, the new earned value plus the
                                        // parent's actual quantity may not go over the planned
                                        // quantity. For example, planned 100, actual 80, EV 30
                                        // gives 110 > 100, which is rejected.
                                        if (dPlannedQty < (dTaskEarnedValue + dTaskActualValue))
                                        {
                                            // TaskManager message 397. The PROCESS_DETAILS entry
                                            // copies the last message, so this add must stay
                                            // directly before FillProcessDetails.
                                            bValidationStatus = false;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                                        , 397
                                                                        , null
                                                                        , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                                        , CEnumerator.ReturnCode.DefaultError, null);
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strProgressMeasuredType, CEnumerator.Objects.TaskRule, iSlNo, strTaskRuleDes, CEnumerator.ReturnCode.DefaultError, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                        }
                                    }
                                    else if (iBMISlNo > 1 && dTaskPlannedValue <= 0)
                                    {  //meaning it is output
                                        bValidationStatus = false;
                                        // TaskManager message 398, copied to PROCESS_DETAILS
                                        // against the row's SL_NO.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                                   , 398
                                                                   , null
                                                                   , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                                   , CEnumerator.ReturnCode.DefaultError, null);
                                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strProgressMeasuredType, CEnumerator.Objects.TaskRule, iSlNo, strTaskRuleDes, CEnumerator.ReturnCode.DefaultError, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                    }
                                    else if (dTaskPlannedValue < (dTaskEarnedValue + dTaskActualValue))
                                    {
                                        bValidationStatus = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                                    , 399
                                                                    , null
                                                                    , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                                    , CEnumerator.ReturnCode.DefaultError, null);
                                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strProgressMeasuredType, CEnumerator.Objects.TaskRule, iSlNo, strTaskRuleDes, CEnumerator.ReturnCode.DefaultError, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                    }

                                    // A Lump measurement item with a parent must carry an actual
                                    // finish date.
                                    if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["ACT_FINISH_DATE"].ToString().Trim().Length == 0)
                                    {
                                        // TaskManager message 403. This check runs even when one
                                        // of the quantity checks above has already rejected the
                                        // row.
                                        bValidationStatus = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                                    , 403
                                                                    , null
                                                                    , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                                    , CEnumerator.ReturnCode.DefaultError, null);
                                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strProgressMeasuredType, CEnumerator.Objects.TaskRule, iSlNo, strTaskRuleDes, CEnumerator.ReturnCode.DefaultError, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                    }
                                }

                                #endregion ParentRule Validations End    
                            }
                        }

                        // This test is separate from the parented branch above, so every row goes
                        // through exactly one of the two parent cases.
                        if ((oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["PARENT_RULE_ID"].ToString().Length == 0))
                        {
                            // A Lump task cannot create a measurement item without a parent.
                            if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_TYPE"].ToString().Equals((int)CEnumerator.TaskRule.RuleType.BMI + "")
                                    && iProgressType == (int)CEnumerator.Task.ProgressMeasuredIn.Lump)
                            {
                                bValidationStatus = false;
                                // TaskManager message 406, recorded against the row's SL_NO in
                                // PROCESS_DETAILS.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                        , 406
                                                        , null
                                                        , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                        , CEnumerator.ReturnCode.DefaultError, null);
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strProgressMeasuredType, CEnumerator.Objects.TaskRule, iSlNo, strTaskRuleDes, CEnumerator.ReturnCode.DefaultError, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                            }
                        }
                        // Percentage-type values must stay within 0..100. TryParse failure leaves
                        // 0, so a non-numeric value passes the check.
                        if (!bIsQuantityOrLump)
                        {
                            // Example: 100 passes and 100.5 fails. COMPLETION_PERCENTAGE is parsed
                            // whether or not the column has text.
                            decimal.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["COMPLETION_PERCENTAGE"].ToString(), out dcompletionPercentage);
                            if ((dcompletionPercentage < 0) || (dcompletionPercentage > 100))
                            {
                                bCompletionPercValidate = true;
                                bValidationStatus = false;
                            }

                            // An empty EARNED_VALUE skips the range check, so only values that
                            // were supplied are limited to 0..100.
                            if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["EARNED_VALUE"].ToString().Length > 0)
                            {
                                decimal.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["EARNED_VALUE"].ToString(), out decimal evPercentage);
                                if ((evPercentage < 0) || (evPercentage > 100))
                                {
                                    bEarnedValueValidate = true;
                                    if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_DESCRIPTION"].ToString().Length > 0)
                                    {
                                        if (strErr.Equals(string.Empty))
                                        {
                                            // Collected names go into message 252. strErr also
                                            // takes names from the Quantity and Lump branch, so a
                                            // mixed batch lists names from both.
                                            strErr = "'" + oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_DESCRIPTION"].ToString() + "'";
                                        }
                                        else
                                        {
                                            strErr = strErr + ", '" + oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_DESCRIPTION"].ToString() + "'";
                                        }

                                    }
                                    bValidationStatus = false;
                                }
                            }
                        }
                        else
                        {
                            // Example: 9,999,999 passes and 10,000,001 raises message 79 after the
                            // loop.
                            decimal.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["COMPLETION_PERCENTAGE"].ToString(), out dcompletionPercentage);
                            // Quantity and Lump values may range from 0 to 10,000,000.
                            if (dcompletionPercentage < 0 || dcompletionPercentage > 10000000)
                            {
                                bIsInvalidLump = true;
                                bValidationStatus = false;
                            }

                            if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["EARNED_VALUE"].ToString().Length > 0)
                            {
                                // An empty PARENT_RULE_ID parses to 0, so a row with no parent
                                // counts as top-level and triggers the output rule count query.
                                int.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["PARENT_RULE_ID"].ToString(), out iParentRuleId);

                                // A top-level item with an earned value on a task that already has
                                // output rules raises message 384. That message is reported only
                                // when the task is not Quantity.
                                if (iParentRuleId == 0)
                                {
                                    oDsCompletionPercentage = new DataSet();
                                    oParamList = new List<string>();
                                    oParamList.Add(iTaskID.ToString());
                                    // This query runs once for every top-level row with an earned
                                    // value, not once per batch. Its result is only the CNT of the
                                    // first row.
                                    oDsCompletionPercentage = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TaskManager, CSQLBank.Functions.GetTaskRuleCountOutput2, oParamList), false);

                                    if ((oDsCompletionPercentage != null) && (oDsCompletionPercentage.Tables.Count > 0) &&
                                         (oDsCompletionPercentage.Tables[0].Rows.Count > 0))
                                    {
                                        int.TryParse(oDsCompletionPercentage.Tables[0].Rows[0]["CNT"].ToString(), out iOutputRuleCount);

                                        if (iOutputRuleCount > 0)
                                        {
                                            // Raising the flag does not change bValidationStatus
                                            // here. The rejection depends on the progress type
                                            // test after the loop.
                                            bIsSummaryMilestone = true;
                                        }
                                    }
                                }

                                decimal.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["EARNED_VALUE"].ToString(), out decimal evPercentage);
                                // The earned value range is checked whether or not the output rule
                                // count query found anything.
                                if (evPercentage < 0 || evPercentage > 10000000)
                                {
                                    bIsInvalidEVlump = true;
                                    if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_DESCRIPTION"].ToString().Length > 0)
                                    {
                                        if (strErr.Equals(string.Empty))
                                        {
                                            strErr = "'" + oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_DESCRIPTION"].ToString() + "'";
                                        }
                                        else
                                        {
                                            // This branch joins with "," and no space, unlike the
                                            // percentage branch, which uses ", ".
                                            strErr = strErr + ",'" + oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_DESCRIPTION"].ToString() + "'";
                                        }

                                    }
                                    bValidationStatus = false;
                                }
                            }
                        }


                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["FORECASTED_VALUE"].ToString().Length > 0)
                        {
                            if (!bIsQuantityOrLump)
                            {
                                // A non-numeric forecast parses to 0 and passes the range check.
                                decimal.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["FORECASTED_VALUE"].ToString(), out decimal dForecastedValue);
                                if ((dForecastedValue < 0) || (dForecastedValue > 100))
                                {
                                    bForecastValuePercValidate = true;
                                    bValidationStatus = false;
                                }
                            }
                            else
                            {
                                decimal.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["FORECASTED_VALUE"].ToString(), out decimal dForecastedValue);
                                // Quantity and Lump forecasts share the same 0 to 10,000,000 range
                                // used for completion and earned value.
                                if (dForecastedValue < 0 || dForecastedValue > 10000000)
                                {
                                    bForecastValuelump = true;
                                    bValidationStatus = false;
                                }
                            }


                            // A forecast value is only allowed on rows without a parent. Any child
                            // row that carries one is rejected.
                            if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["PARENT_RULE_ID"].ToString().Length > 0)
                            {
                                // The parent test reads the PARENT_RULE_ID text, so any non-empty
                                // parent id counts, whether or not that parent exists.
                                bForecastValueAgainstParent = true;
                                bValidationStatus = false;
                            }
                        }

                        if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["CUST_PLANNED_VALUE"].ToString().Length > 0)
                        {
                            // An empty CUST_PLANNED_VALUE is not checked; a non-numeric one parses
                            // to 0 and passes.
                            decimal.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["CUST_PLANNED_VALUE"].ToString(), out decimal dCustPlannedValue);
                            // CUST_PLANNED_VALUE is a percentage whatever the task's progress
                            // type.
                            if ((dCustPlannedValue < 0) || (dCustPlannedValue > 100))
                            {
                                bCustPlannedValueValidate = true;
                                bValidationStatus = false;
                            }
                        }

                        // For Quantity tasks, an actual quantity must fit between the readings
                        // before and after it, ordered by ACT_FINISH_DATE.
                        if (iProgressType == (int)CEnumerator.Task.ProgressMeasuredIn.Quantity)
                        {
                            dPreviousPreviousActualQuantity = 0;
                            dMaxActualQuantity = 0;
                            dNextPreviousActulQuantity = 0;
                            dSumEarnedValue = 0;
                            // The ordering checks need an actual finish date. Without one, the row
                            // may not carry a previous actual value, which the else branch
                            // enforces.
                            if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["ACT_FINISH_DATE"].ToString().Length > 0)
                            {
                                oDsTaskRuleProgress = new DataSet();
                                oParamList = new List<string>();
                                oParamList.Add(iTaskID.ToString());
                                // Convert.ToDateTime throws on a non-date value. The catch turns
                                // that into a generic error and the remaining checks are skipped.
                                oParamList.Add(Convert.ToDateTime(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["ACT_FINISH_DATE"].ToString()).ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                                // The date is sent in an invariant format with milliseconds. The
                                // query returns the highest stored actual value recorded before
                                // that date.
                                oDsTaskRuleProgress = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TaskManager, CSQLBank.Functions.GetMaxPreviousActualValue, oParamList), false);

                                if ((oDsTaskRuleProgress != null) && (oDsTaskRuleProgress.Tables.Count > 0) && (oDsTaskRuleProgress.Tables[0].Rows.Count > 0))
                                {
                                    // An empty MAX_ACTUAL_VALUE, meaning no earlier reading,
                                    // leaves the maximum at 0, so the lower-bound check cannot
                                    // fail.
                                    if (oDsTaskRuleProgress.Tables[0].Rows[0]["MAX_ACTUAL_VALUE"].ToString().Trim().Length > 0)
                                    {
                                        decimal.TryParse(oDsTaskRuleProgress.Tables[0].Rows[0]["MAX_ACTUAL_VALUE"].ToString(), out dMaxActualQuantity);
                                    }
                                }
                                if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["PREVIOUS_ACTUAL_VALUE"].ToString().Length > 0)
                                {
                                    // An empty or zero entry leaves the local value at 0, so the
                                    // lower-bound check is skipped and the stored maximum becomes
                                    // the base of the upper-bound sum.
                                    decimal.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["PREVIOUS_ACTUAL_VALUE"].ToString(), out dPreviousPreviousActualQuantity);
                                    // A PREVIOUS_ACTUAL_VALUE of 0 is cleared to DBNull in the
                                    // input row, so it is stored as empty rather than zero.
                                    if (dPreviousPreviousActualQuantity == 0)
                                    {
                                        oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["PREVIOUS_ACTUAL_VALUE"] = DBNull.Value;
                                    }

                                    // The previous actual entered here may not be less than the
                                    // highest actual already stored before this date. For example,
                                    // stored max 50 with input 40 is rejected.
                                    if (dPreviousPreviousActualQuantity > 0 && dMaxActualQuantity > dPreviousPreviousActualQuantity)
                                    {
                                        bValidationStatus = false;
                                        oDsRuleMaxSave = new DataSet();
                                        CSQLManager.MakeParm(ref oDsRuleMaxSave, "TASK_ID", CEnumerator.DBManager.DataTypes.Number, iTaskID.ToString(),
                                                                       CEnumerator.DBManager.DBOperators.ExactMatching);
                                        // The stored rule whose actual value equals the maximum is
                                        // looked up by task and value, only to name it in the
                                        // message.
                                        CSQLManager.MakeParm(ref oDsRuleMaxSave, "ACTUAL_VALUE", CEnumerator.DBManager.DataTypes.Decimal, dMaxActualQuantity.ToString(),
                                                                       CEnumerator.DBManager.DBOperators.ExactMatching);
                                        // strStoredRuleDes holds the name of the conflicting
                                        // stored rule for the message text.
                                        oDbManager.GetFieldValue<string>("WBS_TASK_RULES", "RULE_DESCRIPTION", ref strStoredRuleDes, oDsRuleMaxSave);
                                        lstMessage = new List<string>();
                                        lstMessage.Add(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_DESCRIPTION"].ToString());
                                        lstMessage.Add(strStoredRuleDes);
                                        // TaskManager message 612 takes two parameters: this row's
                                        // description first, then the stored rule's description.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                                                , 612
                                                                                , lstMessage
                                                                    , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                                    , CEnumerator.ReturnCode.DefaultError, null);
                                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strProgressMeasuredType, CEnumerator.Objects.TaskRule, iSlNo, strTaskRuleDes, CEnumerator.ReturnCode.DefaultError, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                    }
                                }


                                oDsTaskRuleProgress = new DataSet();
                                oParamList = new List<string>();
                                oParamList.Add(iTaskID.ToString());
                                oParamList.Add(Convert.ToDateTime(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["ACT_FINISH_DATE"].ToString()).ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                                // Reads the next stored reading after this row's actual finish
                                // date. Without one there is no upper bound and the rest of the
                                // check is skipped.
                                oDsTaskRuleProgress = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TaskManager, CSQLBank.Functions.GetNextPreviousActualValue, oParamList), false);

                                if ((oDsTaskRuleProgress != null) && (oDsTaskRuleProgress.Tables.Count > 0) && (oDsTaskRuleProgress.Tables[0].Rows.Count > 0))
                                {
                                    if (oDsTaskRuleProgress.Tables[0].Rows[0]["NEXT_PREVIOUS_ACTUAL_VALUE"].ToString().Trim().Length > 0)
                                    {
                                        decimal.TryParse(oDsTaskRuleProgress.Tables[0].Rows[0]["NEXT_PREVIOUS_ACTUAL_VALUE"].ToString(), out dNextPreviousActulQuantity);
                                        // The row's own earned value is the step added onto the
                                        // base reading.
                                        decimal.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["EARNED_VALUE"].ToString(), out dEarnedValue);

                                        oDsTaskRuleProgress = new DataSet();
                                        oParamList = new List<string>();
                                        oParamList.Add(iTaskID.ToString());
                                        oParamList.Add(Convert.ToDateTime(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["ACT_FINISH_DATE"].ToString()).ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                                        // The next reading is passed in invariant culture so its
                                        // decimal separator matches what the query expects.
                                        oParamList.Add(dNextPreviousActulQuantity.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                        // Sums the earned values of stored rules between this date
                                        // and the next reading. The sum is part of the total that
                                        // must not pass that reading.
                                        oDsTaskRuleProgress = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TaskManager, CSQLBank.Functions.GetNextPreviousTaskRuleEarnedValue, oParamList), false);

                                        if ((oDsTaskRuleProgress != null) && (oDsTaskRuleProgress.Tables.Count > 0) && (oDsTaskRuleProgress.Tables[0].Rows.Count > 0))
                                        {
                                            // A missing sum leaves dSumEarnedValue at 0, so only
                                            // the base and this row's earned value are compared.
                                            decimal.TryParse(oDsTaskRuleProgress.Tables[0].Rows[0]["SUM_EARNED_VALUE"].ToString(), out dSumEarnedValue);
                                        }

                                        if (dPreviousPreviousActualQuantity > 0)
                                        {
                                            // The running total may not go over the next stored
                                            // reading. For example, previous 40 + EV 10 + later EV
                                            // 5 = 55 > next 50, which is rejected. When no
                                            // previous value was entered, the stored max is used
                                            // as the base.
                                            if ((dPreviousPreviousActualQuantity + dEarnedValue + dSumEarnedValue) > dNextPreviousActulQuantity)
                                            {
                                                bValidationStatus = false;
                                                // TaskManager message 613, recorded against the
                                                // row's SL_NO.
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                                                        , 613
                                                                                        , null
                                                                            , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                                            , CEnumerator.ReturnCode.DefaultError, null);
                                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strProgressMeasuredType, CEnumerator.Objects.TaskRule, iSlNo, strTaskRuleDes, CEnumerator.ReturnCode.DefaultError, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                            }
                                        }
                                        else
                                        {
                                            // Example: stored max 45 + EV 10 + later EV 0 gives 55
                                            // > next 50, which is rejected with the same message
                                            // 613.
                                            if ((dMaxActualQuantity + dEarnedValue + dSumEarnedValue) > dNextPreviousActulQuantity)
                                            {
                                                bValidationStatus = false;
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                                                        , 613
                                                                                        , null
                                                                            , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                                            , CEnumerator.ReturnCode.DefaultError, null);
                                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strProgressMeasuredType, CEnumerator.Objects.TaskRule, iSlNo, strTaskRuleDes, CEnumerator.ReturnCode.DefaultError, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                            }
                                        }

                                    }
                                }



                            }
                            else if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["PREVIOUS_ACTUAL_VALUE"].ToString().Length > 0)
                            {
                                bValidationStatus = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                                    , 611
                                                                    , null
                                                                    , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                                    , CEnumerator.ReturnCode.DefaultError, null);
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strProgressMeasuredType, CEnumerator.Objects.TaskRule, iSlNo, strTaskRuleDes, CEnumerator.ReturnCode.DefaultError, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                            }
                        }

                        iTaskRuleId = -1;
                        // iTaskRuleId holds the row's RULE_TYPE here, not a rule id. An empty or
                        // bad value gives 0, and the value is reused by the completion window
                        // check at the end of the row.
                        int.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_TYPE"].ToString(), out iTaskRuleId);
                        if (iTaskRuleId == (int)CEnumerator.TaskRule.RuleType.BMI || iTaskRuleId == (int)CEnumerator.TaskRule.RuleType.Rule)
                        {
                            if (!bSkipCustomProperty)
                            {
                                // Reset per row so that one row's eligibility never carries over
                                // to the next.
                                bRevenueInput = false;
                                // When the setting is No, properties are checked on every row.
                                // Otherwise they are checked only on rows being closed with an
                                // actual finish.
                                if (iTaskProgressValidateCustomPropertyOnlyOnRuleClosure == (int)CEnumerator.Order.ValidateCustomProperyOnlyOnRuleClosure.No)
                                {
                                    bRevenueInput = true;
                                }
                                else if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["ACT_FINISH_DATE"].ToString().Length > 0)
                                {
                                    bRevenueInput = true;
                                }

                                // Custom property rows key measurement items by SL_NO and rules by
                                // RULE_ID.
                                if (iTaskRuleId == (int)CEnumerator.TaskRule.RuleType.BMI)
                                {
                                    // From here on iSlNo holds the custom property key, so for
                                    // Rule rows the PROCESS_DETAILS entries written below carry
                                    // the RULE_ID.
                                    int.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["SL_NO"].ToString(), out iSlNo);
                                }
                                else if (iTaskRuleId == (int)CEnumerator.TaskRule.RuleType.Rule)
                                {
                                    int.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["RULE_ID"].ToString(), out iSlNo);
                                }


                                // Rows that are not eligible skip both the supplied-property
                                // validation and the mandatory-property check.
                                if (bRevenueInput)
                                {
                                    // Row.Field<int> expects OBJECT_TYPE and OBJECT_ID to be int
                                    // columns and throws on another type.
                                    if (oDsInput.Tables.Contains("TASK_RULE_CUSTOM_PROPERTY")
                                        && oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"] != null
                                        && oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"].Rows.Count > 0
                                        && oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"].AsEnumerable().Any(row =>
                                                (int)CEnumerator.Objects.TaskRule == row.Field<int>("OBJECT_TYPE")
                                                && row.Field<int>("OBJECT_ID") == iSlNo))
                                    {

                                        /************ CODE TO SAVE PROPERTIES BEGIN ********/

                                        oCusProperties = new CCustomProperties(ref moBaton);
                                        oDsRuleMaxSave = new DataSet();
                                        oDsPropertySave = new DataSet();
                                        // The schema set has INPUT_MAIN and INPUT_PROPERTIES
                                        // tables. The code fills them and then hands the whole set
                                        // to the validator.
                                        oDsRuleMaxSave = oCusProperties.GetSchemaSaveCustomProperties();

                                        // A missing save schema is reported, but execution
                                        // continues. The Tables["INPUT_MAIN"] access below then
                                        // throws into the catch.
                                        if ((oDsRuleMaxSave == null) || (oDsRuleMaxSave.Tables.Count < 2))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                , 2
                                , oParamList
                                , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                , CEnumerator.ReturnCode.DefaultError, null);
                                            bValidationStatus = false;
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strProgressMeasuredType, CEnumerator.Objects.TaskRule, iSlNo, strTaskRuleDes, CEnumerator.ReturnCode.DefaultError, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                        }

                                        // The Any test above guarantees at least one match, which
                                        // CopyToDataTable needs because it throws on an empty
                                        // sequence.
                                        oDsPropertySave.Merge(oDsInput.Tables["TASK_RULE_CUSTOM_PROPERTY"].AsEnumerable()
                                            .Where(row => row.Field<int>("OBJECT_TYPE") == (int)CEnumerator.Objects.TaskRule
                                            && row.Field<int>("OBJECT_ID") == iSlNo).CopyToDataTable());

                                        DataRow orMain = null; orMain = null;
                                        // One INPUT_MAIN row describes the property owner for the
                                        // validator. It takes the process id from the input and a
                                        // fixed object type.
                                        orMain = oDsRuleMaxSave.Tables["INPUT_MAIN"].NewRow();
                                        orMain["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                                        // Properties are validated against the task's GENO_KEY
                                        // with revision 0, not against the individual rule.
                                        orMain["OBJECT_ID"] = genoKey;
                                        orMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.TaskRule;
                                        orMain["OBJECT_REV_NO"] = 0;

                                        oDsRuleMaxSave.Tables["INPUT_MAIN"].Rows.Add(orMain);

                                        // Only PROCESS_ID, CHAR_FIELD, CHAR_VALUE and LOV_ID are
                                        // carried over. Any other property column in the input is
                                        // dropped before validation.
                                        oDsRuleMaxSave.Tables["INPUT_PROPERTIES"].Merge(
                                                                        new DataView(oDsPropertySave.Tables[0]).ToTable(false, "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID"));
                                        // Commits the added rows so the set handed to the
                                        // validator has no pending changes.
                                        oDsRuleMaxSave.AcceptChanges();

                                        if (oCusProperties.ValidateSaveCustomProperties(ref oDsRuleMaxSave) == CEnumerator.ReturnCode.DefaultError)
                                        {
                                            // ValidateSaveCustomProperties is expected to have
                                            // added its own message. The last message is copied to
                                            // PROCESS_DETAILS.
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strProgressMeasuredType, CEnumerator.Objects.TaskRule, iSlNo, strTaskRuleDes, CEnumerator.ReturnCode.DefaultError, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                            // A failed property validation marks only this row.
                                            // The loop goes on to the next row.
                                            bValidationStatus = false;
                                        }
                                        /************ CODE TO SAVE PROPERTIES END ********/

                                    }
                                    else
                                    {
                                        //Check for mandatory properties of BMI/Rule
                                        oCusProperties = new CCustomProperties(ref moBaton);
                                        oDsRuleMaxSave = new DataSet();
                                        // With no supplied properties, any mandatory and
                                        // non-obsolete property that has no default blocks the
                                        // row.
                                        oCusProperties.GetCustomProperties(CEnumerator.Objects.TaskRule, genoKey, 0, ref oDsRuleMaxSave);

                                        // Example: a mandatory, non-obsolete property with an
                                        // empty default blocks the row, while the same property
                                        // with a default passes.
                                        if ((oDsRuleMaxSave != null) && (oDsRuleMaxSave.Tables.Count > 0) && (oDsRuleMaxSave.Tables[0].Rows.Count > 0) && (oDsRuleMaxSave.Tables[0].Select("IS_MANDATORY = 1 AND IS_OBSOLETE = 0 AND (DEFAULT_VALUE IS NULL OR DEFAULT_VALUE = '')").Length > 0))
                                        {
                                            oParamList = new List<string>();
                                            // Every mandatory property name is listed, including
                                            // obsolete ones and ones with a default, not only
                                            // those that failed.
                                            oParamList.Add(string.Join(",", oDsRuleMaxSave.Tables[0].AsEnumerable()
                                                                                .Where(row => row.Field<int>("IS_MANDATORY") == 1)
                                                                                .Select(row => row.Field<string>("CHAR_NAME")).ToArray()));
                                            // CustomProperty module message 92, with the joined
                                            // property names as its single parameter.
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomProperty
                                                                                    , 92  //C_TAKS_RULE_CUST_PROP_NOT_SAVE
                                                                                    , oParamList
                                                                                    , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                                                    , CEnumerator.ReturnCode.DefaultError, null);
                                            bValidationStatus = false;
                                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strProgressMeasuredType, CEnumerator.Objects.TaskRule, iSlNo, strTaskRuleDes, CEnumerator.ReturnCode.DefaultError, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                        }
                                    }
                                }
                            }

                        }
                        // When the order blocks it, a closed Percentage measurement item must fall
                        // strictly between the stored minimum and maximum completion percentages.
                        if (iProgressType == (int)CEnumerator.Task.ProgressMeasuredIn.Percentage && iTaskRuleId == (int)CEnumerator.TaskRule.RuleType.BMI && BlockActualProgressGreaterThanSubsequentRule == (int)CEnumerator.Order.BlockActualProgressGreaterThanSubsequentRule.BLOCK)
                        {

                            // Reparsed here because earlier checks in the loop may have left
                            // dcompletionPercentage from another branch.
                            decimal.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["COMPLETION_PERCENTAGE"].ToString(), out dcompletionPercentage);
                            // Only rows with an actual finish date count as closed and take part
                            // in the window check.
                            if (oDsInput.Tables["INPUT_RULE_CREATE"].Rows[iLoop]["ACT_FINISH_DATE"].ToString().Length > 0)
                            {
                                // A row at 100% is exempt only when the stored maximum is also
                                // 100.
                                if (bHasCompletionPercentage && ((dcompletionPercentage != 100) || (dMaxCompletionPercentage != 100)))
                                {
                                    // For example, min 20 and max 60 accept 30, but reject 20, 60
                                    // and 70.
                                    if (dcompletionPercentage <= dMinCompletionPercentage || dcompletionPercentage >= dMaxCompletionPercentage)
                                    {
                                        // TaskManager message 619, recorded against the row's
                                        // SL_NO, which for BMI rows is still the input SL_NO.
                                        bValidationStatus = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                                                , 619
                                                                                , null
                                                                    , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                                    , CEnumerator.ReturnCode.DefaultError, null);
                                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iProcessId, strProgressMeasuredType, CEnumerator.Objects.TaskRule, iSlNo, strTaskRuleDes, CEnumerator.ReturnCode.DefaultError, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                    }
                                }

                            }
                        }
                    }

                    // Cleared so that the combined messages below do not pick up parameters left
                    // from the loop.
                    oParamList = new List<string>();

                    // Message 250 names the offending rows. Message 312 is the fallback when none
                    // of them had a description.
                    if (bRuleDescriptionNullParent)
                    {
                        if (strParentRuleDes.Length > 0)
                        {
                            oParamList = new List<string>();
                            oParamList.Add(strParentRuleDes);
                            // TaskManager message 250 with one parameter, the quoted list of
                            // descriptions.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                           , 250
                                                           , oParamList
                                                           , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                           , CEnumerator.ReturnCode.DefaultError, null);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                           , 312
                                                           , null
                                                           , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                           , CEnumerator.ReturnCode.DefaultError, null);
                        }
                    }

                    // This flag comes only from the percentage branch. Quantity and Lump
                    // earned-value failures report through message 80 instead, even though their
                    // names also go into strErr.
                    if (bEarnedValueValidate)
                    {
                        if (strErr.Length > 0)
                        {
                            oParamList = new List<string>();
                            oParamList.Add(strErr);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                           , 252
                                                           , oParamList
                                                           , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                           , CEnumerator.ReturnCode.DefaultError, null);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                           , 315
                                                           , null
                                                           , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                           , CEnumerator.ReturnCode.DefaultError, null);
                        }
                    }

                    if (bCompletionPercValidate)
                    {
                        // TaskManager message 108, once for all rows whose completion percentage
                        // is outside 0..100.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                       , 108
                                                       , null
                                                       , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                       , CEnumerator.ReturnCode.DefaultError, null);
                        bValidationStatus = false;
                    }

                    if (bIsInvalidLump)
                    {
                        // Rule module message 79, once for all Quantity or Lump rows whose
                        // completion value is outside its range.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Rule
                                                        , 79
                                                        , null
                                                        , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                        , CEnumerator.ReturnCode.DefaultError, null);
                        bValidationStatus = false;
                    }

                    if (bIsInvalidEVlump)
                    {
                        // Rule module message 80, once for all Quantity or Lump rows whose earned
                        // value is outside its range.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Rule
                                                        , 80
                                                        , null
                                                        , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                        , CEnumerator.ReturnCode.DefaultError, null);
                        bValidationStatus = false;
                    }

                    if (bForecastValuePercValidate)
                    {
                        // TaskManager message 265, for percentage forecasts outside 0..100.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                       , 265
                                                       , null
                                                       , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                       , CEnumerator.ReturnCode.DefaultError, null);
                        bValidationStatus = false;
                    }

                    if (bForecastValuelump)
                    {
                        // TaskManager message 266, for Quantity or Lump forecasts outside their
                        // range.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                       , 266
                                                       , null
                                                       , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                       , CEnumerator.ReturnCode.DefaultError, null);
                        bValidationStatus = false;
                    }

                    if (bForecastValueAgainstParent)
                    {
                        // TaskManager message 267, once for any parented row carrying a forecast
                        // value.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                       , 267
                                                       , null
                                                       , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                       , CEnumerator.ReturnCode.DefaultError, null);
                        bValidationStatus = false;
                    }

                    if (bForecastValueValidate)
                    {
                        if (strRuleDesValue.Length > 0)
                        {
                            oParamList = new List<string>();
                            oParamList.Add(strRuleDesValue);
                            // TaskManager message 281 with the quoted descriptions of the parented
                            // Percentage measurement items.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                       , 281
                                                       , oParamList
                                                       , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                       , CEnumerator.ReturnCode.DefaultError, null);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                           , 313
                                                           , oParamList
                                                           , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                           , CEnumerator.ReturnCode.DefaultError, null);
                        }

                        // Setting the flag again is harmless, because the loop already cleared
                        // bValidationStatus for each row that raised this flag.
                        bValidationStatus = false;
                    }

                    if (bCustPlannedValueValidate)
                    {
                        // Rule module message 85, once for all rows whose CUST_PLANNED_VALUE is
                        // outside 0..100.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Rule
                                                       , 85
                                                       , null
                                                       , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                       , CEnumerator.ReturnCode.DefaultError, null);
                        bValidationStatus = false;
                    }

                    // bIsSummaryMilestone is raised only for Lump or Quantity rows, and here
                    // Quantity is excluded, so in practice this reports Lump tasks.
                    if (bIsSummaryMilestone && iProgressType != (int)CEnumerator.Task.ProgressMeasuredIn.Quantity)
                    {
                        // TaskManager message 384 is the only consequence of the flag. Without
                        // this block, top-level earned values would not be rejected.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                               , 384
                                                               , null
                                                               , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                               , CEnumerator.ReturnCode.DefaultError, null);
                        bValidationStatus = false;
                    }

                    // Success needs every check to have passed. Any earlier failure leaves
                    // DefaultError.
                    if (bValidationStatus == true)
                    {
                        // The only assignment of Success in the method. Each earlier exit keeps
                        // the initial DefaultError.
                        udt_eReturn = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception exp)
            {
                // Any exception, including a bad date conversion, is reported with its text, and
                // the method returns DefaultError.
                lstMessage = new List<string>();
                // The exception text is the single parameter of TaskManager message 1. Messages
                // and PROCESS_DETAILS entries added before the exception stay in place.
                lstMessage.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TaskManager
                                                                , 1
                                                                , lstMessage
                                                                , 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null
                                                                , CEnumerator.ReturnCode.DefaultError, null);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try, so the
                // diagnostic trace is always closed.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DLLMethodEnd);
                // Clearing the locals only drops references. The datasets are not disposed here.
                oDiag = null;
                oDbManager = null;
                oDsBuisnessValidation = null;
                orDrRuleType = null;
                oQueryList = null;
                oParamList = null;
                lstMessage = null;
                oDsRuleMaxSave = null;
                oDsTaskRuleProgress = null;
                oDsPropertySave = null;
            }
            // Reached after the finally block for the normal path and for the catch path. Both
            // return udt_eReturn as it stands.
            return udt_eReturn;
        }
    }
}
