/*
 * Removes rule sets and single rules from a work breakdown task, after checking the request and
 * whether removal is allowed, and then recalculates the task's progress. RemoveTaskRule is the
 * entry path: it runs ValidateDataRemoveTaskRule on INPUT_MAIN, INPUT_RULE_SET_REMOVE and
 * INPUT_RULE_REMOVE, reads the task's revision, deletability, replanning count and progress type
 * from the database, and collects every update statement into one list that is executed in a
 * single ExecuteSQL call. ValidateRemoveTaskRule checks requested IDs against the rule sets and
 * rules loaded for the task. UpdateSummaryTaskStatus derives one status for a task from the
 * statuses of its rows and writes it. All methods report problems as messages on the shared
 * moBaton, which they also hand to every helper they create, and return a CEnumerator.ReturnCode
 * that stays Error unless their success path completes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure

    {
        /// <summary>
        /// To validate data in input dataset for RemoveTaskRule method
        /// </summary>
        /// <param name="oDsInputData">input dataset</param>
        /// <returns>-1 - exception or error; 1 -  for successful validaton</returns>
        private CEnumerator.ReturnCode ValidateDataRemoveTaskRule(DataSet oDsInputData)
        {
            // Diagnostics start here and end in finally, so every exit, including an exception, is
            // bracketed by a Start and End trigger.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref this.moBaton);
            CEnumerator.ReturnCode liRetVal = CEnumerator.ReturnCode.Error;
            bool lbValidateFlag = false;
            bool lbValidateFlag1 = false;
            bool lbValidateFlag2 = false;
            // oMessageList gathers validation messages locally; they are only copied to moBaton in
            // finally.
            List<CMessage> oMessageList = null;
            List<string> loMessageList = null;
            string sPrimaryKeys = string.Empty;
            string strTableName = string.Empty;
            string strMandatoryFields = string.Empty;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInputData != null)
                {
                    oMessageList = new List<CMessage>();

                    // Fewer than three tables adds a message but does not stop validation; the
                    // return value still depends only on the three table checks below.
                    if (oDsInputData.Tables.Count < 3)
                        oMessageList.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 24, null));



                    CTools oCTools = new CTools(ref this.moBaton);

                    strTableName = "INPUT_MAIN";
                    strMandatoryFields = "PROCESS_ID,TASK_ID";
                    sPrimaryKeys = "PROCESS_ID,TASK_ID";
                    // Each ValidateInputDataTable call appends its problems to oMessageList by ref
                    // and returns whether the table passed. All three run even when an earlier one
                    // fails, so the caller receives every message in one pass.
                    lbValidateFlag = oCTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessageList,
                            ref oDsInputData, strTableName, strMandatoryFields, sPrimaryKeys, null);

                    // Reset so a key list set for one table never carries over to the next table's
                    // check.
                    sPrimaryKeys = string.Empty;

                    strTableName = "INPUT_RULE_SET_REMOVE";
                    strMandatoryFields = "PROCESS_ID,RULE_SET_ID";
                    // The key columns are passed only when a table named INPUT_RULE_SET exists and
                    // has rows; otherwise INPUT_RULE_SET_REMOVE is checked for its mandatory
                    // fields with an empty key list.
                    if (oDsInputData.Tables.Contains("INPUT_RULE_SET") && oDsInputData.Tables["INPUT_RULE_SET"].Rows.Count > 0)
                        sPrimaryKeys = "PROCESS_ID,RULE_SET_ID";
                    lbValidateFlag1 = oCTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessageList,
                            ref oDsInputData, strTableName, strMandatoryFields, sPrimaryKeys, null);

                    sPrimaryKeys = string.Empty;

                    strTableName = "INPUT_RULE_REMOVE";
                    strMandatoryFields = "PROCESS_ID,RULE_ID";
                    // Key columns are passed only when INPUT_RULE_REMOVE has rows, so an empty
                    // removal table is checked with no key list.
                    if (oDsInputData.Tables.Contains("INPUT_RULE_REMOVE") && oDsInputData.Tables["INPUT_RULE_REMOVE"].Rows.Count > 0)
                        sPrimaryKeys = "PROCESS_ID,RULE_ID";
                    lbValidateFlag2 = oCTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessageList,
                            ref oDsInputData, strTableName, strMandatoryFields, sPrimaryKeys, null);

                    // Successful needs all three flags; any single failed table leaves the result
                    // at Error.
                    if (lbValidateFlag && lbValidateFlag2 && lbValidateFlag1)
                        liRetVal = CEnumerator.ReturnCode.Successful;
                }
                else
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), string.Empty, -1, -1, string.Empty);
            }
            catch (Exception ex)
            {
                // The exception text becomes the substitution parameter of message 1.
                loMessageList = new List<string>();
                loMessageList.Add(ex.Message);

                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, loMessageList), string.Empty, -1, -1, string.Empty);
            }
            finally
            {
                // Flushing here rather than inside try means messages gathered before an exception
                // still reach moBaton.
                if (oMessageList != null && oMessageList.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessageList);
                }

                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oMessageList = null;
                oCDiagnostics = null;
                loMessageList = null;
            }

            return liRetVal;
        }

        /// <summary>
        /// Checks that every RULE_SET_ID in INPUT_RULE_SET_REMOVE and every RULE_ID in
        /// INPUT_RULE_REMOVE belongs to the task in INPUT_MAIN, by loading the task's rule sets and
        /// rules once and looking each requested ID up in them. Returns Successful only if no
        /// requested ID is missing.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveTaskRule(DataSet oDsInput)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref this.moBaton);
            CEnumerator.ReturnCode liRetVal = CEnumerator.ReturnCode.Error;
            DataSet oDsRuleDetail = null;
            List<string> loMessageList = null;
            List<string> loParms = null;
            List<string> strsql = null;
            bool blIsValidFlag = true;
            int liTaskId = -1;


            string sql = string.Empty;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // One guard covers a null set, fewer than three tables, no INPUT_MAIN or no row in
                // it, and a TASK_ID that is not an integer; only the first INPUT_MAIN row is used.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out liTaskId))
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), string.Empty, -1, -1, string.Empty);
                    return liRetVal;
                }

                CDBManager oCDBManager = new CDBManager(ref  moBaton);

                loParms = new List<string>();
                strsql = new List<string>();

                // Both queries below take the same single parameter, the task ID.
                loParms.Add(liTaskId.ToString());
                // FilterFields limits each query to the listed columns; both queries go to one
                // GetData call and their results come back as tables 0 and 1 in this order.
                strsql.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.GET_IS_RULE_SET_EXIST, loParms), "RULE_SET_NAME,RULE_SET_ID,TASK_ID"));
                strsql.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.GET_RULEINFO_DETAILS_INWBS, loParms), "RULE_ID,RULE_DESCRIPTION"));

                oDsRuleDetail = oCDBManager.GetData(strsql, false);

                // Fewer than two result tables is treated as a failed fetch, since both lookups
                // below need their own table.
                if (oDsRuleDetail == null || oDsRuleDetail.Tables.Count < 2)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, (int)CEnumerator.GENERAL.UNABLE_TO_FETCH_DATA), string.Empty, -1, -1, string.Empty);

                    return liRetVal;
                }

                // Renamed so the lookups below can address the results by name instead of
                // position.
                oDsRuleDetail.Tables[0].TableName = "RULE_SET_INFO";
                oDsRuleDetail.Tables[1].TableName = "RULE_INFO";
                // The removal tables are read without a Contains check; a missing table makes the
                // indexer return null and the resulting exception is handled in catch.
                if (oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows.Count; i++)
                    {
                        // int.Parse throws on a non-integer ID, which also ends in catch. Example:
                        // RULE_SET_ID "12" builds the filter "RULE_SET_ID = 12"; no matching row
                        // marks the request invalid.
                        if (oDsRuleDetail.Tables["RULE_SET_INFO"].Select("RULE_SET_ID = " + int.Parse(oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows[i]["RULE_SET_ID"].ToString()) + "").Length < 1)
                        {
                            blIsValidFlag = false;
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.WBS.INVALID_RULE_SET_TO_PROCESS), string.Empty, -1, -1, string.Empty);
                            // Stops at the first missing ID, so each table adds at most one
                            // message.
                            break;
                        }
                    }
                }

                // Runs even when a rule set was already rejected, so a request can return up to
                // two messages.
                if (oDsInput.Tables["INPUT_RULE_REMOVE"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_RULE_REMOVE"].Rows.Count; i++)
                    {
                        if (oDsRuleDetail.Tables["RULE_INFO"].Select("RULE_ID = " + int.Parse(oDsInput.Tables["INPUT_RULE_REMOVE"].Rows[i]["RULE_ID"].ToString()) + "").Length < 1)
                        {
                            blIsValidFlag = false;
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.WBS.INVALID_RULE_TO_PROCESS), string.Empty, -1, -1, string.Empty);
                            break;
                        }
                    }
                }

                // Successful only when neither loop found a missing ID.
                if (blIsValidFlag)
                    liRetVal = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                loMessageList = new List<string>();
                loMessageList.Add(ex.Message);

                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, loMessageList), string.Empty, -1, -1, string.Empty);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oCDiagnostics = null;
                oDsRuleDetail = null;
                strsql = null;
                loParms = null;
                loMessageList = null;
            }

            return liRetVal;
        }

        /// <summary>
        /// Returns Successful only after input validation, the deletability check, execution of all
        /// collected statements and the progress recalculation succeed; every statement is built
        /// before any is executed, so an abort before ExecuteSQL changes nothing in the database
        /// from this method.
        /// </summary>
        private CEnumerator.ReturnCode RemoveTaskRule(DataSet oDsInput)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref this.moBaton);
            CDBManager oCDBManager;

            DataSet oDsRuleStatus = null;
            DataSet oDsErrorTable = null;
            DataSet oDsCanDelete = null;
            DataSet oDsProgressValueType = null;
            DataSet oDsTableStructure = null;
            CEnumerator.ReturnCode lReturn = CEnumerator.ReturnCode.Error;
            string lSetCondition = string.Empty;
            string sSetCondition = string.Empty;
            string strDate = string.Empty;
            string strHoldReason = string.Empty;
            string strsql = string.Empty;
            string sqlIn = string.Empty;
            List<string> loMessageList = null;
            List<string> loParms = null;
            List<string> lstRuleIDs = null;
            int liTaskId = -1;
            int lcntsumTasks = 0;
            int liProgressValueType = 0;
            int liTaskRevNo = -1;
            int canDelete = -1;
            bool blisReplanedTask = false;
            List<SQL> sqlList = null;


            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Cheap guard before the full validation so a null set never reaches the table
                // checks.
                if (oDsInput == null || oDsInput.Tables.Count < 3)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), string.Empty, -1, -1, string.Empty);
                    return lReturn;
                }

                // ValidateDataRemoveTaskRule posts its own messages, so none is added here.
                if (ValidateDataRemoveTaskRule(oDsInput) != CEnumerator.ReturnCode.Successful)
                {
                    return lReturn;
                }

                oCDBManager = new CDBManager(ref  moBaton);

                // The TryParse result is ignored because validation already required TASK_ID; a
                // value that does not parse leaves liTaskId at 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out liTaskId);

                // The revision lookup and deletability check run only when individual rules are
                // removed; a request that removes only rule sets skips them.
                if (oDsInput.Tables["INPUT_RULE_REMOVE"].Rows.Count > 0)
                {

                    oDsTableStructure = new DataSet();

                    // The task's row is found by its TASK_ID (liTaskId), not by TASK_REVNO, the column read from it.
                    CSQLManager.MakeParm(ref oDsTableStructure, "TASK_ID", CEnumerator.DBManager.DataTypes.Numeric, liTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                    // TASK_REVNO is written into liTaskRevNo by ref; only an Error return aborts
                    // here.
                    if (oCDBManager.GetFieldValue("WBS_DETAILS", "TASK_REVNO", ref liTaskRevNo, oDsTableStructure) == CEnumerator.ReturnCode.Error)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.WBS.INCONSISTENT_INPUT), string.Empty, -1, -1, string.Empty);
                        return lReturn;
                    }


                    // Field<int> requires RULE_ID to hold int values, otherwise it throws and
                    // catch handles it. Example: rows with RULE_ID 4, 7 and 9 give sqlIn "4,7,9".
                    int[] idArray = oDsInput.Tables["INPUT_RULE_REMOVE"].AsEnumerable().Select(row => row.Field<int>("RULE_ID")).ToArray();
                    sqlIn = string.Join<int>(",", idArray);

                    oDsCanDelete = new DataSet();
                    loParms = new List<string>();
                    // Parameter order is ID list, task ID, task revision.
                    loParms.Add(sqlIn);
                    loParms.Add(liTaskId.ToString());
                    loParms.Add(liTaskRevNo.ToString());

                    strsql = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BIZLOGIC.GET_SUBTASK_COUNT_IN_RULESET_ESSENTIAL_ACTION, loParms);
                    oDsCanDelete = oCDBManager.GetData(strsql, false);

                    // No result row is treated as inconsistent input rather than as permission to
                    // delete.
                    if ((oDsCanDelete != null && oDsCanDelete.Tables.Count > 0 && oDsCanDelete.Tables[0].Rows.Count > 0))
                    {
                        // A CAN_DELETE value that does not parse, such as an empty string, makes
                        // TryParse set canDelete to 0, which then blocks the removal below.
                        int.TryParse(oDsCanDelete.Tables[0].Rows[0]["CAN_DELETE"].ToString(), out canDelete);

                    }
                    else
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.WBS.INCONSISTENT_INPUT), string.Empty, -1, -1, string.Empty);
                        return lReturn;
                    }

                    // Only exactly 0 blocks removal; any other value lets the request continue.
                    // The empty list means the message gets no substitution values.
                    if (canDelete == 0)
                    {
                        loMessageList = new List<string>();
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.WBS.CANNOT_DELETE_TASK_RULE, loMessageList), string.Empty, -1, -1, string.Empty);
                        return lReturn;
                    }

                }

                oDsErrorTable = new DataSet();

                loParms = new List<string>();

                loParms.Add(liTaskId.ToString());

                sqlList = new List<SQL>();

                // Counts rows tied to the task; the result only decides the replanned flag passed
                // to CalculatePercentageProgress at the end.
                sqlList.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.GET_GETVARIANCERULE_SUBTASK_COUNT),
                    Parameter = loParms
                });

                oDsErrorTable = oCDBManager.GetData(sqlList, false);

                // CNT above 0 marks the task as replanned; no row or an unparseable CNT leaves the
                // flag false.
                if (oDsErrorTable != null && oDsErrorTable.Tables.Count > 0 && oDsErrorTable.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDsErrorTable.Tables[0].Rows[0]["CNT"].ToString(), out lcntsumTasks);

                    if (lcntsumTasks > 0)
                    {
                        blisReplanedTask = true;
                    }
                }

                oDsProgressValueType = new DataSet();

                loParms = new List<string>();

                loParms.Add(liTaskId.ToString());

                sqlList = new List<SQL>();

                // FilterFields keeps only PROGRESS_VALUE_TYPE from the task detail query.
                sqlList.Add(new SQL
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.GET_TASK_DETAIL), "PROGRESS_VALUE_TYPE"),
                    Parameter = loParms
                });

                oDsProgressValueType = oCDBManager.GetData(sqlList, false);


                // With no row the value stays 0, and a value that does not parse becomes 0, so
                // both cases take the manual branch.
                if (oDsProgressValueType != null && oDsProgressValueType.Tables.Count > 0 && oDsProgressValueType.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDsProgressValueType.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out liProgressValueType);
                }

                // A manual task needs GetManualRuleInput to succeed before any statement is built;
                // its failure returns Error without a message from this method.
                if (liProgressValueType == 0)// Manual
                {
                    if (GetManualRuleInput(oDsInput) != CEnumerator.ReturnCode.Successful)
                    {
                        return lReturn;
                    }
                }

                // Despite its name, lstRuleIDs holds SQL statement texts, all executed together at
                // the ExecuteSQL call below.
                lstRuleIDs = new List<String>();

                // Reads the same TASK_ID again; the value matches the one parsed earlier.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out liTaskId);


                if (oDsInput.Tables.Contains("INPUT_RULE_SET_REMOVE") && oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows.Count; i++)
                    {
                        int liRuleSetId;
                        // Each RULE_SET_ID must parse; the first bad one aborts while statements
                        // are still only collected, so nothing has been executed.
                        if (!int.TryParse(oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows[i]["RULE_SET_ID"].ToString(), out liRuleSetId))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), string.Empty, -1, -1, string.Empty);
                            return lReturn;
                        }

                        // A fresh parameter list per statement; the first five statements take the
                        // rule set ID, then the task ID.
                        loParms = new List<string>();

                        loParms.Add(liRuleSetId.ToString());
                        loParms.Add(liTaskId.ToString());

                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_PROPAGATE_RULE_BY_TASK_REVNO, loParms));

                        loParms = new List<string>();

                        loParms.Add(liRuleSetId.ToString());
                        loParms.Add(liTaskId.ToString());
                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_TASK_RULE_SET_DETAIL, loParms));

                        loParms = new List<string>();

                        loParms.Add(liRuleSetId.ToString());
                        loParms.Add(liTaskId.ToString());
                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_CAL_WBSACTION_VIOLATION_BY_RULE_SET, loParms));

                        loParms = new List<string>();

                        loParms.Add(liRuleSetId.ToString());
                        loParms.Add(liTaskId.ToString());
                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_PROPAGATE_RULE_BY_TASK_RULE_SET, loParms));

                        loParms = new List<string>();

                        loParms.Add(liRuleSetId.ToString());
                        loParms.Add(liTaskId.ToString());
                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_CAL_WBSRESOURCE_BY_RULE_SET, loParms));

                        loParms = new List<string>();

                        // This statement takes the task ID first, then the rule set ID.
                        loParms.Add(liTaskId.ToString());
                        loParms.Add(liRuleSetId.ToString());

                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_ESSENTIAL_ACTION_STATUS_BY_TASK_ID_RULESET_ID, loParms));

                        loParms = new List<string>();

                        // The last two statements take only the task ID, so every rule set appends
                        // identical copies. Example: two rule sets give 16 statements, of which
                        // these two appear twice each.
                        loParms.Add(liTaskId.ToString());

                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_CAL_WBSACTION_RESOURCE, loParms));

                        loParms = new List<string>();

                        loParms.Add(liTaskId.ToString());

                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_CAL_WBSACTION_SUBRESOURCE, loParms));
                    }

                    // For a non-manual task one more statement, appended once after the loop and
                    // only when rule sets are removed, writes PERCENT_COMPLETED = 0 for the task.
                    if (liProgressValueType != 0)// not manual
                    {

                        oDsRuleStatus = null;

                        loParms = new List<string>();
                        // oDsRuleStatus starts as null and is passed by ref; the SET clause is
                        // built from it and the client time zone, then used as the first
                        // parameter.
                        CSQLManager.MakeParm(ref oDsRuleStatus, "PERCENT_COMPLETED", CEnumerator.DBManager.DataTypes.Numeric, "0", CEnumerator.DBManager.DBOperators.EQUALS);
                        lSetCondition = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsRuleStatus);

                        loParms.Add(lSetCondition);
                        loParms.Add(liTaskId.ToString());

                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BIZLOGIC.UPDATE_RULE_SET_STATUS_BY_TASK_ID, loParms));
                    }
                }

                // Rule statements are appended after all rule-set statements, so they follow them
                // in the list passed to ExecuteSQL.
                if (oDsInput.Tables.Contains("INPUT_RULE_REMOVE") && oDsInput.Tables["INPUT_RULE_REMOVE"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_RULE_REMOVE"].Rows.Count; i++)
                    {

                        // All seven statements for this rule get the same two parameters, task ID
                        // then rule ID. Example: three rules append 21 statements.
                        loParms = new List<string>();

                        loParms.Add(liTaskId.ToString());
                        // RULE_ID goes in as the cell's text, without the integer parse applied to
                        // rule set IDs.
                        loParms.Add(oDsInput.Tables["INPUT_RULE_REMOVE"].Rows[i]["RULE_ID"].ToString());
                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_TASK_RULE_DETAIL, loParms));


                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_ESSENTIAL_ACTION_STATUS_BY_TASK_ID_RULE_ID, loParms));

                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_CAL_WBSRESOURCE_RESOURCE, loParms));

                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_CAL_WBSRESOURCE_SUBRESOURCE, loParms));

                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_CAL_WBSACTION_VIOLATION, loParms));

                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_PROPAGATE_RULE_BY_TASK_RULE, loParms));

                        lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_TASK_RULE_SET_DETAIL_SINGLE_RULE, loParms));

                    }
                }

                if (oCDBManager == null)
                {
                    oCDBManager = new CDBManager(ref moBaton);
                }

                // All collected statements go in one call and only an Error result aborts; the
                // progress step below runs only after this call and, in this method, does not undo
                // it when it fails.
                if (oCDBManager.ExecuteSQL(lstRuleIDs) == CEnumerator.ReturnCode.Error)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, (int)CEnumerator.GENERAL.UNABLE_TO_UPDATE_DATA), string.Empty, -1, -1, string.Empty);

                    return lReturn;
                }

                // A second instance built on the same moBaton, so any messages it posts land in
                // the same list.
                CWorkBreakdownStructure oCWorkBreakdown = new CWorkBreakdownStructure(ref this.moBaton);

                // The replanned flag from the count query is passed on; only an Error result is
                // treated as failure here.
                if (oCWorkBreakdown.CalculatePercentageProgress(liTaskId, blisReplanedTask, string.Empty) == CEnumerator.ReturnCode.Error)
                {
                    return lReturn;
                }

                lReturn = CEnumerator.ReturnCode.Successful;

            }
            catch (Exception ex)
            {
                // The exception text becomes the substitution parameter of message 1.
                loMessageList = new List<string>();
                loMessageList.Add(ex.Message);

                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, loMessageList), string.Empty, -1, -1, string.Empty);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oCDiagnostics = null;
                oCDBManager = null;
                strsql = null;
                loParms = null;
                lstRuleIDs = null;
                loMessageList = null;
                oDsErrorTable = null;
            }

            return lReturn;
        }

        /// <summary>
        /// Derives one status for a task from the STATUS values of the rows returned for it and
        /// writes that status back. Returns NoDataFound when the query returns no rows, Error on
        /// bad input or a failed query or update, and Successful after the update.
        /// </summary>
        private CEnumerator.ReturnCode UpdateSummaryTaskStatus(int iTaskId)
        {

            CDiagnostics oCDiagnostics = new CDiagnostics(ref this.moBaton);
            CDBManager oCDBManager = new CDBManager(ref  moBaton);
            CEnumerator.ReturnCode lReturn = CEnumerator.ReturnCode.Error;
            List<string> loMessageList = null;
            List<string> lstRuleIDs = null;
            List<string> loExceptionList = null;
            DataSet oDsError = new DataSet();
            DataSet oDsTaskStatus = new DataSet();
            string sSetCondition = string.Empty;
            string sql = string.Empty;
            int liTaskStatus = 0;
            // Each flag is 0 or 1 and records only whether its status appears at least once;
            // iNotHeld records the INPROGRESS status.
            int iNotHeld = 0, iNotStarted = 0, iHeld = 0, iAchieved = 0, iNAApplicable = 0;
            List<SQL> sqlList = null;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // IDs below 1 are rejected before any query runs.
                if (iTaskId < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), string.Empty, -1, -1, string.Empty);
                    return lReturn;
                }
                oCDBManager = new CDBManager(ref  moBaton);

                loMessageList = new List<string>();

                sqlList = new List<SQL>();

                // In this method loMessageList first carries the query's parameter, the task ID,
                // not messages.
                loMessageList.Add(iTaskId.ToString());

                sql = CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.GET_TASK_STATUSTYPE_TASK_ID);

                sqlList.Add(new SQL
                {
                    Query = sql,
                    Parameter = loMessageList
                });

                oDsTaskStatus = oCDBManager.GetData(sqlList, false);

                // No result table at all counts as a failed fetch and returns Error.
                if (oDsTaskStatus == null || oDsTaskStatus.Tables.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, (int)CEnumerator.GENERAL.UNABLE_TO_FETCH_DATA), string.Empty, -1, -1, string.Empty);

                    return lReturn;
                }

                // A table with no rows returns NoDataFound and writes nothing.
                if ((oDsTaskStatus.Tables[0].Rows.Count < 1))
                {
                    lReturn = CEnumerator.ReturnCode.NoDataFound;
                    return lReturn;
                }

                // Only presence matters: ten NOT_STARTED rows set the flag exactly as one does.
                if (oDsTaskStatus.Tables[0].Select("STATUS = " + (int)CEnumerator.WBS_ACTION_STATUS.NOT_STARTED + "").Length > 0)
                    iNotStarted = 1;

                if (oDsTaskStatus.Tables[0].Select("STATUS = " + (int)CEnumerator.WBS_ACTION_STATUS.INPROGRESS + "").Length > 0)
                    iNotHeld = 1;

                if (oDsTaskStatus.Tables[0].Select("STATUS = " + (int)CEnumerator.WBS_ACTION_STATUS.COMPLETED + "").Length > 0)
                    iAchieved = 1;

                if (oDsTaskStatus.Tables[0].Select("STATUS = " + (int)CEnumerator.WBS_ACTION_STATUS.HOLD + "").Length > 0)
                    iHeld = 1;
                if (oDsTaskStatus.Tables[0].Select("STATUS = " + (int)CEnumerator.WBS_ACTION_STATUS.NOT_APPLICABLE + "").Length > 0)
                    iNAApplicable = 1;

                // Precedence: only NOT_APPLICABLE gives NOT_APPLICABLE; only HOLD gives HOLD; any
                // other mix containing NOT_APPLICABLE, HOLD or COMPLETED gives COMPLETED;
                // otherwise INPROGRESS, then NOT_STARTED. Example: HOLD plus NOT_STARTED gives
                // COMPLETED because the third test sees HOLD. If none of the five statuses appear,
                // liTaskStatus keeps 0 and 0 is written.
                if (iNAApplicable > 0 && iHeld == 0 && iAchieved == 0 && iNotHeld == 0 && iNotStarted == 0)
                    liTaskStatus = (int)CEnumerator.WBS_ACTION_STATUS.NOT_APPLICABLE;
                else if (iNAApplicable == 0 && iHeld > 0 && iAchieved == 0 && iNotHeld == 0 && iNotStarted == 0)
                    liTaskStatus = (int)CEnumerator.WBS_ACTION_STATUS.HOLD;
                else if (iNAApplicable > 0 || iHeld > 0 || iAchieved > 0)
                    liTaskStatus = (int)CEnumerator.WBS_ACTION_STATUS.COMPLETED;
                else if (iNotHeld > 0)
                    liTaskStatus = (int)CEnumerator.WBS_ACTION_STATUS.INPROGRESS;
                else if (iNotStarted > 0)
                    liTaskStatus = (int)CEnumerator.WBS_ACTION_STATUS.NOT_STARTED;

                loMessageList = new List<string>();
                lstRuleIDs = new List<string>();

                // The SET clause is built from STATUS set to the derived value, using the client
                // time zone.
                CSQLManager.MakeParm(ref oDsError, "STATUS", CEnumerator.DBManager.DataTypes.Numeric, liTaskStatus.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                sSetCondition = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsError);

                // Parameter order for the update is SET clause, the literal "1", then the task ID.
                loMessageList.Add(sSetCondition);
                loMessageList.Add("1");
                loMessageList.Add(iTaskId.ToString());

                lstRuleIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WBS.UPDATE_ACT_TASK_BASED_ON_SUB_TASK, loMessageList));

                // Any result other than Successful counts as failure here, a stricter check than
                // the Error-only test in RemoveTaskRule.
                if (oCDBManager.ExecuteSQL(lstRuleIDs) != CEnumerator.ReturnCode.Successful)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, (int)CEnumerator.GENERAL.UNABLE_TO_UPDATE_DATA), string.Empty, -1, -1, string.Empty);

                    return lReturn;
                }

                lReturn = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // A separate list holds the exception text so it is not mixed with the parameter
                // lists used above.
                loExceptionList = new List<string>();
                loExceptionList.Add(ex.Message);

                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, loExceptionList), string.Empty, -1, -1, string.Empty);


            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oCDiagnostics = null;
                oCDBManager = null;
                oDsTaskStatus = null;
                oDsError = null;
                loMessageList = null;
                lstRuleIDs = null;
                loExceptionList = null;
            }

            return lReturn;
        }
    }
}
