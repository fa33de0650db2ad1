/*
 * Refreshes the rules of tasks in a work breakdown structure from an input dataset.
 * RefreshTaskRule reads refresh flags from INPUT_MAIN and object IDs per type from
 * INPUT_OBJECT_DTL, builds one combined filter clause, queries the rule rows, and passes them task
 * by task to CreateTaskRule and UpdateTaskRule. For each task whose rules were sent, it requests a
 * scheduled refresh and logs the operation; it then runs one batch of WBS bookkeeping SQL and can
 * recompute the WBS percentage. ManageLastRefreshDate stamps the order's LAST_REFRESH_ON and
 * LAST_REFRESH_BY before the task loop and every 1000 tasks, and the finally block clears them
 * when any stamp succeeded. Errors become messages on the shared moBaton and a Failed return code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;



namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Refreshes all tasks rules using WBS
        /// </summary>
        /// <param name="oDsInput">dataset that contains the input information</param>
        /// <returns>the return code by enumerator(0-no task was found to update, 1-updates tasks with successfully, -1- failed to update tasks)</returns>
        public Wrench_Shared.CEnumerator.ReturnCode RefreshTaskRule(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as Failed, so any early return or caught exception reports failure unless the
            // end of the try block is reached.
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Failed;
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBMgr = null;
            CWorkBreakdownStructure oWBS = null;
            DataSet oDsTemp = null;
            DataSet oDsSchema = null;
            DataSet oDsTaskSchema = null;
            DataTable oDtTask = null;
            DataTable oTempTask = null;
            DataRow oDrRow = null;
            // oDrRuleProcess holds every rule row of the current task; oDrUpdatedRuleProcess is
            // only used to check whether that task already has its main row.
            DataRow[] oDrRuleProcess = null;
            DataRow[] oDrUpdatedRuleProcess = null;

            List<int> nLstObjectType = null;
            List<string> sWbs = null;
            List<string> sArgs = null;
            //variable that holds feedback text returned by several methods.
            List<string> sFeedBackText = null;

            // Accumulates one AND-prefixed fragment for each object type that has rows in
            // INPUT_OBJECT_DTL.
            string sClause = string.Empty;
            string sSQL = string.Empty;
            string sLogText = string.Empty;
            string sObjectIDs = string.Empty;

            int iProcessID = 0;
            int iTaskID = 0;
            int iWbsID = 0;
            int iObjectType = 0;
            // The refresh flags below come from INPUT_MAIN. Only a value of exactly 1 turns a
            // refresh on; an empty or unparsable cell leaves 0, which turns it off.
            int iRefreshCriteria = 0;
            int iOrderID = 0;
            int iSQLBankID = 0;
            int iTaskCount = 0;
            int iRefreshPlanFinishDate = 0;
            int iRefreshForecastFinishDate = 0;
            int iProgressValueType = 0;
            int iRefreshWBSPercentage=0;
            int iRefreshCompletionPercent=0;
            // Set once an order stamp has been written; it decides whether the finally block
            // clears the stamp again.
            bool bDateHandled = false;

            //variable that holds feedback text returned by message bank.
            string sFeedBackMessage = string.Empty;
            CUtility oUtility = new CUtility(ref moBaton);
            try
            {
                // Paired with the MethodExit call in finally, so entry and exit are recorded on
                // every path, including early returns.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                // Rejects a null dataset, a dataset without INPUT_MAIN, or an empty INPUT_MAIN
                // before validation. Only the first row of INPUT_MAIN is read afterwards.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information);

                    return CEnumerator.ReturnCode.Failed;
                }

                //validate the input
                nReturnCode = this.ValidateRefreshTaskRule(oDsInput);
                // Only Failed stops the method here; any other code from validation lets the
                // refresh go on, and nReturnCode is overwritten later.
                if (nReturnCode == CEnumerator.ReturnCode.Failed)
                {
                    return nReturnCode;
                }
                //gets input variables from dataset
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderID);

                // REFRESH_CRITERIA decides whether RULE_TEXT and RULE_TEXT_INTERNAL are copied
                // into rule updates. The other flags cover the plan date, the forecast date, the
                // completion percentage and the WBS percentage recalculation.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REFRESH_CRITERIA"].ToString(), out iRefreshCriteria);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REFRESH_PLAN_FINISH_DATE"].ToString(), out iRefreshPlanFinishDate);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REFRESH_FORECAST_FINISH_DATE"].ToString(), out iRefreshForecastFinishDate);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REFRESH_COMPLEATION_PERCENTAGE"].ToString(), out iRefreshCompletionPercent);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REFRESH_WBS_PERCENTAGE"].ToString(), out iRefreshWBSPercentage);

                // The four types are handled in this fixed order, so their fragments are appended
                // to sClause as activity, milestone, late milestone, then task.
                nLstObjectType = new List<int>();
                nLstObjectType.Add((int)CEnumerator.Objects.ACTIVITY);
                nLstObjectType.Add((int)CEnumerator.Objects.MILESTONE);
                nLstObjectType.Add((int)CEnumerator.Objects.MILESTONELATE);
                nLstObjectType.Add((int)CEnumerator.Objects.TASK);


                for (int iListCounter = 0; iListCounter < nLstObjectType.Count; iListCounter++)
                {
                    //push object type for different action object
                    iObjectType = nLstObjectType[iListCounter];

                    // CopyToDataTable throws on an empty row set, so the Select is first checked
                    // for rows. If INPUT_OBJECT_DTL is absent, Tables returns null, the Select
                    // itself throws, and the catch reports Failed.
                    if (oDsInput.Tables["INPUT_OBJECT_DTL"].Select("OBJECT_TYPE=" + nLstObjectType[iListCounter]).Length > 0)
                    {
                        oTempTask = new DataTable();
                        // Reset for each object type so that IDs of one type never carry into the
                        // next type's fragment.
                        sObjectIDs = string.Empty;
                        oTempTask = oDsInput.Tables["INPUT_OBJECT_DTL"].Select("OBJECT_TYPE=" + nLstObjectType[iListCounter]).CopyToDataTable();

                        if (oTempTask != null && oTempTask.Rows.Count > 0)
                        {

                            for (int iLoopCounter = 0; iLoopCounter < oTempTask.Rows.Count; iLoopCounter++)
                            {
                                long lObjectID;
                                // Non-numeric IDs are skipped. If every ID of a type is skipped,
                                // sObjectIDs stays empty, but a fragment is still appended with
                                // that empty list.
                                if (!long.TryParse(oTempTask.Rows[iLoopCounter]["OBJECT_ID"].ToString(), out lObjectID))
                                {
                                    continue;
                                }
                                // Builds a comma-separated list; for example, rows with IDs 12, x
                                // and 15 give "12,15".
                                if (sObjectIDs.Length == 0)
                                {
                                    sObjectIDs = lObjectID.ToString();
                                }
                                else
                                {
                                    sObjectIDs += "," + lObjectID.ToString();
                                }
                            }
                            //Task based on option selection

                            if (iObjectType == (int)CEnumerator.Objects.TASK)
                            {
                                // Each object type picks its own query fragment from the DEPLOY
                                // SQL bank. Exactly one of these four tests matches, because
                                // iObjectType always comes from the fixed list.
                                iSQLBankID = (int)CEnumerator.SQLBank.DEP_WBS_TASK_TO_REFRESH;
                            }

                            if (iObjectType == (int)CEnumerator.Objects.ACTIVITY)
                            {
                                iSQLBankID = (int)CEnumerator.SQLBank.DEP_WBS_ACTIVITY_TO_REFRESH;
                            }

                            if (iObjectType == (int)CEnumerator.Objects.MILESTONE)
                            {
                                iSQLBankID = (int)CEnumerator.SQLBank.DEP_WBS_MILESTONE_TO_REFRESH;
                            }

                            if (iObjectType == (int)CEnumerator.Objects.MILESTONELATE)
                            {
                                iSQLBankID = (int)CEnumerator.SQLBank.DEP_WBS_MILESTONELATE_TO_REFRESH;
                            }
                            sArgs = new List<string>();
                            sArgs.Add(sObjectIDs.ToString());
                            // Fragments are chained with AND. With activity 7 and tasks 12 and 15,
                            // sClause becomes " AND <activity fragment for 7> AND <task fragment
                            // for 12,15>", leading AND included, and is later passed whole as a
                            // single argument.
                            sClause = sClause + " AND " + CSQLManager.GetSQL(CEnumerator.Modules.DEPLOY, iSQLBankID, sArgs);
                        }
                    }
                }

                //Check if the task is present in the wbs

                if (sClause.Length > 0)
                {
                    // When no row of the four types was found, sClause is empty, this block is
                    // skipped, and the method still ends with CompletedSuccessful without querying
                    // the database.
                    sArgs = new List<string>();
                    sArgs.Add(sClause.ToString());

                    // The combined clause is substituted into the task query. Each returned row is
                    // one rule of one task; rows with OP_TYPE "I" become creates below and rows
                    // with "U" become updates.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DEPLOY, (int)CEnumerator.SQLBank.DEP_GET_TASKS_FOR_REFRESH, sArgs);
                    oDsTemp = new DataSet();
                    // This same manager later runs the WBS bookkeeping batch.
                    oDBMgr = new CDBManager(ref moBaton);


                    oDsTemp = oDBMgr.GetData(sSQL, false);

                    if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                    {
                        // The WBS ID is read from the first returned row only and is used for all
                        // bookkeeping SQL and the percentage update.
                        int.TryParse(oDsTemp.Tables[0].Rows[0]["WBS_ID"].ToString(), out iWbsID);
                        oWBS = new CWorkBreakdownStructure(ref moBaton);
                        // A distinct view on TASK_ID gives one row per task, so each task is
                        // processed once even when the query returned several rule rows for it.
                        oDtTask = new DataView(oDsTemp.Tables[0]).ToTable(true, "TASK_ID");
                        oDsSchema = new DataSet();
                        if (oDtTask != null && oDtTask.Rows.Count > 0)
                        {
                            // The first stamp is written before the schema is fetched and before
                            // any task is processed. If the stamp fails, or the order ID is 0 or
                            // less, bDateHandled stays false and the rules are still refreshed.
                            bDateHandled = this.ManageLastRefreshDate(iOrderID);

                            //gets schema for create/update task
                            if (oWBS.GetInputSchemaManageTask(CEnumerator.Task.Operations.Save, ref oDsSchema) == CEnumerator.ReturnCode.Failed)
                            {
                                nReturnCode = CEnumerator.ReturnCode.Failed;
                                return nReturnCode;
                            }
                            //add extra column to schema
                            if (!oDsSchema.Tables["INPUT_MAIN"].Columns.Contains("SKIP_TASK_RULE_CUSTOM_PROPERTY"))
                            {
                                // The column is added to the shared schema once, before cloning,
                                // so every per-task clone carries it and each main row can be
                                // given the value 1.
                                oDsSchema.Tables["INPUT_MAIN"].Columns.Add("SKIP_TASK_RULE_CUSTOM_PROPERTY", typeof(int));
                            }
                            //separates all wbs
                            for (int iCount = 0; iCount < oDtTask.Rows.Count; iCount++)
                            {

                                // Counts tasks since the last order stamp; at 1000 it triggers a
                                // fresh stamp and is reset.
                                iTaskCount = iTaskCount + 1;

                                oDsTaskSchema = null;

                                // Clone copies tables and columns but no rows. INPUT_MAIN,
                                // INPUT_RULE_CREATE and INPUT_RULE_UPDATE therefore start empty
                                // for every task, and each create or update call sees only that
                                // task's rows.
                                oDsTaskSchema = new DataSet();

                                //gets a clean schema for each wbs
                                oDsTaskSchema = oDsSchema.Clone();

                                int.TryParse(oDtTask.Rows[iCount]["TASK_ID"].ToString(), out iTaskID);

                                oDrRuleProcess = null;

                                //Gets all the tasks with rule
                                oDrRuleProcess = oDsTemp.Tables[0].Select("TASK_ID =" + iTaskID);

                                if (oDrRuleProcess != null && oDrRuleProcess.Length > 0)
                                {

                                    for (int iListCounter = 0; iListCounter < oDrRuleProcess.Length; iListCounter++)
                                    {
                                        // Because the schema is fresh for each task, the first
                                        // rule row always takes this branch. Later rule rows of
                                        // the same task find the row added here and add none, so
                                        // INPUT_MAIN holds exactly one row per task. For example,
                                        // a first task with three rule rows gets PROCESS_ID 1 and
                                        // the next task gets 2.
                                        if (oDsTaskSchema.Tables["INPUT_MAIN"].Rows.Count < 1)
                                        {
                                            iProcessID = iProcessID + 1;

                                            oDrRow = null;

                                            oDrRow = oDsTaskSchema.Tables["INPUT_MAIN"].NewRow();
                                            // PROCESS_ID links the main row to the create and
                                            // update rows of the same task; it keeps rising across
                                            // tasks and is never reset.
                                            oDrRow["PROCESS_ID"] = iProcessID;
                                            oDrRow["TASK_ID"] = iTaskID;
                                            oDrRow["SKIP_TASK_RULE_CUSTOM_PROPERTY"] = 1;
                                            oDsTaskSchema.Tables["INPUT_MAIN"].Rows.Add(oDrRow);
                                        }

                                        else
                                        {
                                            oDrUpdatedRuleProcess = null;
                                            oDrUpdatedRuleProcess = oDsTaskSchema.Tables["INPUT_MAIN"].Select("TASK_ID =" + iTaskID);
                                            if (oDrUpdatedRuleProcess == null || oDrUpdatedRuleProcess.Length < 1)
                                            {
                                                iProcessID = iProcessID + 1;

                                                oDrRow = null;

                                                oDrRow = oDsTaskSchema.Tables["INPUT_MAIN"].NewRow();
                                                oDrRow["PROCESS_ID"] = iProcessID;
                                                oDrRow["TASK_ID"] = iTaskID;
                                                oDrRow["SKIP_TASK_RULE_CUSTOM_PROPERTY"] = 1;

                                                oDsTaskSchema.Tables["INPUT_MAIN"].Rows.Add(oDrRow);
                                            }
                                        }
                                        if (oDrRuleProcess[iListCounter]["OP_TYPE"].ToString().Equals("U"))
                                        {

                                            oDrRow = null;

                                            oDrRow = oDsTaskSchema.Tables["INPUT_RULE_UPDATE"].NewRow();
                                            oDrRow["PROCESS_ID"] = iProcessID;
                                            oDrRow["RULE_ID"] = oDrRuleProcess[iListCounter]["RULE_ID"];

                                            oDrRow["RULE_DESCRIPTION"] = oDrRuleProcess[iListCounter]["RULE_DESCRIPTION"].ToString();
                                            oDrRow["SL_NO"] = oDrRuleProcess[iListCounter]["SL_NO"];
                                            oDrRow["CUST_PLANNED_VALUE"] = oDrRuleProcess[iListCounter]["COMPLETION_CUST_PERCENTAGE_RULE"];
                                            // Each optional field is written only when its flag is
                                            // exactly 1; otherwise that column is left unassigned
                                            // in the new row. A DBNull plan date from the query is
                                            // replaced by an empty string.
                                            if (iRefreshPlanFinishDate == 1)
                                            {
                                                if (oDrRuleProcess[iListCounter]["PLAN_FINISH_DATE"] == DBNull.Value)
                                                {
                                                    oDrRow["PLAN_FINISH_DATE"] = string.Empty;
                                                }
                                                else
                                                {
                                                    oDrRow["PLAN_FINISH_DATE"] = oDrRuleProcess[iListCounter]["PLAN_FINISH_DATE"];
                                                }
                                            }

                                            if (iRefreshForecastFinishDate == 1)
                                            {
                                                if (oDrRuleProcess[iListCounter]["FORECAST_FINISH_DATE"] == DBNull.Value)
                                                {
                                                    oDrRow["FORECAST_FINISH_DATE"] = string.Empty;
                                                }
                                                else
                                                {
                                                    oDrRow["FORECAST_FINISH_DATE"] = oDrRuleProcess[iListCounter]["FORECAST_FINISH_DATE"];
                                                }
                                            }
                                            if (iRefreshCompletionPercent == 1)
                                            {
                                                // PROGRESS_VALUE_TYPE is parsed only when the query
                                                // returned that column. When the type is
                                                // CustomDefined, COMPLETION_PERCENTAGE is left
                                                // unassigned and only CUST_PLANNED_VALUE, set above,
                                                // carries a value.
                                                if (oDrRuleProcess[iListCounter].Table.Columns.Contains("PROGRESS_VALUE_TYPE") == true)
                                                {
                                                    int.TryParse(oDrRuleProcess[iListCounter]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressValueType);
                                                }
                                                if (iProgressValueType != (int)CEnumerator.ProgressEntity.CustomDefined)
                                                {
                                                    oDrRow["COMPLETION_PERCENTAGE"] = oDrRuleProcess[iListCounter]["COMPLETION_PERCENTAGE_RULE"];
                                                }
                                            }

                                            if (iRefreshCriteria == 1)
                                            {
                                                // DBNull.ToString() returns an empty string, so a
                                                // DBNull text and an empty text both take the first
                                                // branch and are written as string.Empty.
                                                if (oDrRuleProcess[iListCounter]["RULE_TEXT"].ToString().Length == 0)
                                                {
                                                    oDrRow["RULE_TEXT"] = string.Empty;
                                                }
                                                else
                                                {
                                                    oDrRow["RULE_TEXT"] = oDrRuleProcess[iListCounter]["RULE_TEXT"];
                                                }
                                                if (oDrRuleProcess[iListCounter]["RULE_TEXT_INTERNAL"].ToString().Length == 0)
                                                {
                                                    oDrRow["RULE_TEXT_INTERNAL"] = string.Empty;
                                                }
                                                else
                                                {
                                                    oDrRow["RULE_TEXT_INTERNAL"] = oDrRuleProcess[iListCounter]["RULE_TEXT_INTERNAL"];
                                                }

                                            }

                                            oDsTaskSchema.Tables["INPUT_RULE_UPDATE"].Rows.Add(oDrRow);
                                        }
                                        //Create Task Rule
                                        if (oDrRuleProcess[iListCounter]["OP_TYPE"].ToString().Equals("I"))
                                        {
                                            oDrRow = null;
                                            // Unlike updates, creates always carry both dates and
                                            // both percentages regardless of the refresh flags,
                                            // and RULE_TYPE is fixed at 0.
                                            oDrRow = oDsTaskSchema.Tables["INPUT_RULE_CREATE"].NewRow();
                                            oDrRow["PROCESS_ID"] = iProcessID;

                                            oDrRow["RULE_ID"] = oDrRuleProcess[iListCounter]["RULE_ID"];

                                            oDrRow["SL_NO"] = oDrRuleProcess[iListCounter]["SL_NO"];

                                            oDrRow["RULE_TYPE"] = 0;

                                            oDrRow["RULE_DESCRIPTION"] = oDrRuleProcess[iListCounter]["RULE_DESCRIPTION"].ToString();
                                            oDrRow["PLAN_FINISH_DATE"] = oDrRuleProcess[iListCounter]["PLAN_FINISH_DATE"];
                                            oDrRow["FORECAST_FINISH_DATE"] = oDrRuleProcess[iListCounter]["FORECAST_FINISH_DATE"];
                                            if (oDrRuleProcess[iListCounter].Table.Columns.Contains("PROGRESS_VALUE_TYPE") == true)
                                            {
                                                int.TryParse(oDrRuleProcess[iListCounter]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressValueType);
                                            }
                                            oDrRow["COMPLETION_PERCENTAGE"] = oDrRuleProcess[iListCounter]["COMPLETION_PERCENTAGE_RULE"];
                                            oDrRow["CUST_PLANNED_VALUE"] = oDrRuleProcess[iListCounter]["COMPLETION_CUST_PERCENTAGE_RULE"];

                                            oDsTaskSchema.Tables["INPUT_RULE_CREATE"].Rows.Add(oDrRow);
                                        }

                                    }
                                    // For each task, creates are sent before updates. A failure of
                                    // either returns Failed at once, so later tasks are not
                                    // processed, while the finally block still clears the order
                                    // stamp.
                                    if (oDsTaskSchema.Tables["INPUT_RULE_CREATE"].Rows.Count > 0)
                                    {
                                        if (!oDsTaskSchema.Tables["INPUT_RULE_CREATE"].Columns.Contains("PURPOSE"))
                                        {
                                            // PURPOSE is added as an expression column whose
                                            // expression is the ManualRefresh value, so every row,
                                            // including rows already added, reads that constant.
                                            oDsTaskSchema.Tables["INPUT_RULE_CREATE"].Columns.Add("PURPOSE", typeof(int), ((int)CEnumerator.TaskRule.Purpose.ManualRefresh).ToString());
                                        }
                                        if (oWBS.CreateTaskRule(oDsTaskSchema) == CEnumerator.ReturnCode.Failed)
                                        {
                                            nReturnCode = CEnumerator.ReturnCode.Failed;
                                            return nReturnCode;
                                        }
                                    }

                                    if (oDsTaskSchema.Tables["INPUT_RULE_UPDATE"].Rows.Count > 0)
                                    {

                                        if (!oDsTaskSchema.Tables["INPUT_RULE_UPDATE"].Columns.Contains("PURPOSE"))
                                        {
                                            oDsTaskSchema.Tables["INPUT_RULE_UPDATE"].Columns.Add("PURPOSE", typeof(int), ((int)CEnumerator.TaskRule.Purpose.ManualRefresh).ToString());
                                        }
                                        if (oWBS.UpdateTaskRule(oDsTaskSchema) == CEnumerator.ReturnCode.Failed)
                                        {
                                            nReturnCode = CEnumerator.ReturnCode.Failed;

                                            return nReturnCode;
                                        }
                                    }

                                    if (oDsTaskSchema.Tables["INPUT_RULE_CREATE"].Rows.Count > 0 || oDsTaskSchema.Tables["INPUT_RULE_UPDATE"].Rows.Count > 0)
                                    {

                                        // Runs only when the task had at least one create or
                                        // update row; tasks whose rows all had other OP_TYPE
                                        // values get no scheduled request and no log entry.
                                        oUtility.ScheduledProcessRequest(iTaskID, CEnumerator.Objects.TASK, (int)CEnumerator.Modules.TASK, (int)CEnumerator.Actions.REFRESH);
                                        //log the refresh on the task
                                        sLogText = "Task has been updated using 'Refresh WBS'.";
                                        // The suffix names which batches were sent for this task:
                                        // both, creates only, or updates only.
                                        if (oDsTaskSchema.Tables["INPUT_RULE_CREATE"].Rows.Count > 0 && oDsTaskSchema.Tables["INPUT_RULE_UPDATE"].Rows.Count > 0)
                                        {
                                            sLogText += " Rule has been added and modified";
                                        }
                                        else if (oDsTaskSchema.Tables["INPUT_RULE_CREATE"].Rows.Count > 0)
                                        {
                                            sLogText += " Rule has been added.";
                                        }
                                        else if (oDsTaskSchema.Tables["INPUT_RULE_UPDATE"].Rows.Count > 0)
                                        {
                                            sLogText += " Rule has been modified.";
                                        }
                                        this.LogOperation(CEnumerator.LogOperations.RefreshWBS, CEnumerator.Objects.TASK, iTaskID, 0, sLogText, -1, 0, -1);
                                    }

                                }
                                //update last refreshed datetime and user in order
                                if (iTaskCount == 1000)
                                {
                                    // ManageLastRefreshDate is called before the OR, so the stamp
                                    // is rewritten even when bDateHandled is already true, and
                                    // OR-ing keeps the flag true once any stamp succeeded. With
                                    // 2500 tasks, stamps are written before the loop and after
                                    // tasks 1000 and 2000.
                                    bDateHandled = this.ManageLastRefreshDate(iOrderID) || bDateHandled;
                                    iTaskCount = 0;
                                }
                            }
                            //Update modified flag and RMS fields in WBS
                            sWbs = new List<string>();
                            sArgs = new List<string>();
                            // The first five statements take the WBS ID plus a single-space second
                            // argument; the last four take only the WBS ID.
                            sArgs.Add(iWbsID.ToString());
                            sArgs.Add(" ");

                            sWbs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLBank.SEC_VERIFY_WBS_MODIFIED_BY_RULE, sArgs));
                            sWbs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLBank.SEC_UPDATE_LAST_WBS_MODIFIED_ON, sArgs));
                            sWbs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLBank.SEC_UPDATE_LAST_WBS_MODIFIED_ON_FOR_RULE, sArgs));
                            sWbs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLBank.SEC_UPDATE_WBS_MUTEX, sArgs));
                            sWbs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLBank.SEC_DELETE_LAST_MODIFIED_WBS_ON, sArgs));

                            sArgs = new List<string>();
                            sArgs.Add(iWbsID.ToString());
                            sWbs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLBank.SEC_UPDATE_WBS_LAST_MUTEX, sArgs));
                            sWbs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLBank.SEC_UPDATE_WBS_LAST_ERROR, sArgs));
                            sWbs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLBank.SEC_UPDATE_WBS_FLAT_LAST_MUTEX, sArgs));
                            sWbs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.SQLBank.SEC_UPDATE_WBS_FLAT_LAST_ERROR, sArgs));

                            // All nine statements go to the database in one ExecuteSQL call. A
                            // Failed result returns Failed after every task's rules have already
                            // been sent.
                            if (oDBMgr.ExecuteSQL(sWbs) == CEnumerator.ReturnCode.Failed)
                            {
                                nReturnCode = CEnumerator.ReturnCode.Failed;
                                return nReturnCode;
                            }

                            //Update WBS percentage
                            if (iRefreshWBSPercentage == 1)
                            {
                                // Runs only when REFRESH_WBS_PERCENTAGE was 1, after the
                                // bookkeeping batch; its return code does not change nReturnCode.
                                oWBS.UpdateWBSPercentage(iWbsID);

                            }
                        }
                    }

                    else
                    {
                        //Throw message saying no task were found
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEPLOY, 201, sFeedBackText, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information);
                        // An empty query result is not treated as an error. No stamp has been
                        // written on this path, so the finally block clears nothing.
                        nReturnCode = CEnumerator.ReturnCode.CompletedWithNoInformation;
                        return nReturnCode;
                    }

                }
                // Also reached when no object IDs matched any of the four types.
                nReturnCode = CEnumerator.ReturnCode.CompletedSuccessful;
            }
            catch (Exception exc)
            {
                // An exception is turned into a message on the baton. The return code is then
                // set to Failed.
                nReturnCode = CEnumerator.ReturnCode.Failed;
                sFeedBackText = new List<string>();
                sFeedBackText.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, sFeedBackText, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information);
            }
            finally
            {
                //update the completed flag.
                if (bDateHandled)
                {
                    // Passing false asks for nulls in LAST_REFRESH_ON and LAST_REFRESH_BY. This
                    // runs after success, failure, early returns and caught exceptions alike, as
                    // long as one stamp succeeded.
                    this.ManageLastRefreshDate(iOrderID, false);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiag = null;
                oDBMgr = null;
                oWBS = null;
                oDsTemp = null;
                oDsTaskSchema = null;
                oDsSchema = null;
                oDtTask = null;
                oDrRow = null;
                oDrRuleProcess = null;
                oDrUpdatedRuleProcess = null;
                sFeedBackText = null;
                sArgs = null;
            }
            // Reached after normal completion or a caught exception; the early returns inside try
            // skip this line but still run the finally block.
            return nReturnCode;
        }


        /// <summary>
        /// Method to update or nullify Last refresh completed on and user   
        /// </summary>
        /// <param name="iOrderID"></param>
        /// <param name="bPutDate"></param>
        /// <returns></returns>
        private bool ManageLastRefreshDate(int iOrderID, bool bPutDate = true)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CTools oTool = new CTools(ref moBaton);

            DataSet oDsTemp = null;

            List<string> sFeedBackText = null;

            List<string> sArgs = null;

            string sParmsClause = string.Empty;
            string sSQL = string.Empty;
            // Stays false unless the try block reaches its end. RefreshTaskRule uses the result to
            // decide whether the stamp must be cleared later.
            bool lDateHandled = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                // An order ID of 0 or less throws here; the catch adds the message to moBaton, and
                // false is returned without touching the database.
                if (iOrderID <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2));
                }

                oDBMgr = new CDBManager(ref moBaton);

                //building the sql to update the order table for the given order.
                if (iOrderID > 0)
                {
                    oDsTemp = new DataSet();
                    if (bPutDate)
                    {
                        // The stamp is the current date at minute accuracy in slashed format,
                        // together with the login name held on moBaton.
                        CSQLManager.MakeParm(ref oDsTemp, "LAST_REFRESH_ON", CEnumerator.DBManager.DataTypes.DateTime, oTool.GetDate(CEnumerator.TimeAccuracy.Minute, true, CEnumerator.Utilities.CustomDateFormat.Slashed), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsTemp, "LAST_REFRESH_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                    }
                    else
                    {
                        // Passing null for both values is how the stamp is cleared when bPutDate
                        // is false.
                        CSQLManager.MakeParm(ref oDsTemp, "LAST_REFRESH_ON", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsTemp, "LAST_REFRESH_BY", CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.Equals);

                    }
                    // GetSetStatement turns the parameter rows into the SET part of the update,
                    // using the client time zone. The order ID is the second argument of the
                    // DEP_UPDATE_ORDER_B statement.
                    sParmsClause = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsTemp);
                    sArgs = new List<string>();
                    sArgs.Add(sParmsClause);
                    sArgs.Add(iOrderID.ToString());

                    sSQL = string.Empty;
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DEPLOY, (int)CEnumerator.SQLBank.DEP_UPDATE_ORDER_B, sArgs);

                    // If the bank returns no SQL, nothing runs but the method still returns true;
                    // only a Failed execution returns false early.
                    if (sSQL != null && sSQL.Length > 0 && oDBMgr.ExecuteSQL(sSQL) == CEnumerator.ReturnCode.Failed)
                    {
                        return lDateHandled;
                    }

                }

                lDateHandled = true;
            }
            catch (Exception exc)
            {
                // Any exception, including the order ID check above, is reported as BIZLOGIC
                // message 1 with the exception text, and the method returns false.
                sFeedBackText = new List<string>();
                sFeedBackText.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, sFeedBackText, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Information);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                sFeedBackText = null;
                sArgs = null;
                oDiag = null;
                oDBMgr = null;
                oDsTemp = null;
                oTool = null;
            }
            return lDateHandled;

        }
    }
}
