/*
 * Completes a work breakdown task in one of two ways: it either completes each eligible child task
 * one by one, or it marks a single task 100 percent done inside one database transaction. On the
 * single-task path the method validates the input and updates the task through UpdateTask. It then
 * runs a child-task statement and either completes the task's pending workflow run through
 * CWorkflow or processes its link constraints. Finally it logs the operation and commits. The
 * locals loRet and loTransc together decide, in the finally block, whether an open transaction is
 * committed or rolled back. Scheduling and the last-access update run only after the commit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using SQL = Wrench_DataContract.Utilities.SQL;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region "Public Methods"

        #region "Workbreakdown Structure"

        #region "Complete"

        /// <summary>
        /// Expects an INPUT_MAIN table whose first row carries TASK_ID and may carry
        /// CONSIDER_CHILD, PROCESS_ID, REMARKS and actual dates. Failures are reported as messages
        /// on moBaton, and per-task results are reported in the caller's PROCESS_DETAILS table.
        /// </summary>
        public ReturnCode CompleteTask(DataSet roDsInput)
        {
            // Used as the prefix of the transaction error log entries written in the finally
            // block.
            const string METHOD_NAME = "Method Name : CompleteTask";
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CDBManager loDb = new CDBManager(ref moBaton);
            CWorkflow loWorkflow;
            CTools loTool = new CTools(ref moBaton);
            // Stays Failure on every early return, so the finally block rolls back any transaction
            // already begun. Only Success or Success2 lead it to take the commit branch instead.
            ReturnCode loRet = ReturnCode.Failure;
            ReturnCode loFunRet = ReturnCode.Failure;
            // Set by BeginTransaction and reset to Failure as soon as a commit or rollback is
            // attempted, so the transaction is never ended twice.
            ReturnCode loTransc = default(ReturnCode);

            List<string> laErrors = null;
            List<string> laSQL = null;
            List<string> laParam = null;

            DataSet loDs = null;
            DataSet loParentTask = null;
            DataSet loPsOut = null;

            DataRow loDr = null;

            int lnProcessId = 0;
            // The -1 defaults are overwritten by the database reads and the TryParse calls below.
            // TryParse writes 0 when parsing fails.
            int lnTaskId = -1;
            int lnRunId = -1;
            int lnRoutingId = -1;
            int lnSubRoutingId = -1;
            int lnRevNo = -1;

            List<SQL> laCountParams = null;

            int lnConsider_Child = 0;
            DataSet loTasksList = new DataSet();
            DataSet loDsTaskUpdate = null;
            DataRow loTaskRow = null;

            try
            {

                loDiag.WrenchDiagnosis(DiagnosisTrigger.TraceIn);

                // Rejects a missing or empty input, and any TASK_ID that is not a positive
                // integer. For example "0", "-4" or "abc" all return Failure with a message.
                if (roDsInput == null || roDsInput.Tables.Count < 1 || roDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    !int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out lnTaskId) ||
                    lnTaskId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBSDetails, 2),
                        MessageLevel: (int)ErrorType.Information);
                    return ReturnCode.Failure;
                }
                // A missing or non-numeric CONSIDER_CHILD value parses to 0, which selects the
                // single-task path below.
                int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSIDER_CHILD"].ToString(), out lnConsider_Child);

                // With CONSIDER_CHILD set to 1, the task itself is not updated here; only the
                // child rows returned by the query are completed, each through a nested call.
                if(lnConsider_Child == 1)
                {
                    laSQL = new List<string>();
                    laParam = new List<string>();
                    laParam.Add(lnTaskId.ToString());
                    laSQL.Add(CSQLManager.GetSQL(Modules.WBSDetails, (short)SQLBank.SQLBank.WQSQ.PARENT_WO_GET_COMPLETED_CHILD_INPROGRESS_NOT_IN_ACC_REJECT, laParam));
                    loTasksList = loDb.GetData(laSQL, false);

                    // A result with no table at all is an error. An empty table simply skips the
                    // loop and returns Success.
                    if (loTasksList == null || loTasksList.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CompleteTask, (short)ErrorCode.NoDataInTable), MessageLevel: (int)ErrorType.Information);
                        return ReturnCode.Failure;
                    }
                    loFunRet = ReturnCode.Success;
                    for (int lnCtr = 0; lnCtr < loTasksList.Tables[0].Rows.Count; lnCtr++)
                    {
                        // Non-summary rows (IS_SUMMARY "0") are always completed. Summary rows are
                        // completed only when EDIT_ACTUAL is "1", so a row with IS_SUMMARY "1" and
                        // EDIT_ACTUAL "0" is skipped.
                        if (loTasksList.Tables[0].Rows[lnCtr]["IS_SUMMARY"].ToString().Equals("0") ||
                                       (loTasksList.Tables[0].Rows[lnCtr]["IS_SUMMARY"].ToString().Equals("1") && loTasksList.Tables[0].Rows[lnCtr]["EDIT_ACTUAL"].ToString().Equals("1")))

                        {
                            loDsTaskUpdate = new DataSet();
                            loDsTaskUpdate = GetSchemaCompleteTask();
                            // The nested input sets no CONSIDER_CHILD value, so the recursive call
                            // does not re-enter this branch and runs the single-task path with its
                            // own transaction.
                            loTaskRow = loDsTaskUpdate.Tables["INPUT_MAIN"].NewRow();
                            loTaskRow["PROCESS_ID"] = 1;
                            loTaskRow["TASK_ID"] = loTasksList.Tables[0].Rows[lnCtr]["TASK_ID"];
                            loTaskRow["NEED_RELEASED_OBJECT"] = 1;

                            loDsTaskUpdate.Tables["INPUT_MAIN"].Rows.Add(loTaskRow);
                            loDsTaskUpdate.AcceptChanges();

                            // A failed child does not stop the loop. The remaining children are
                            // still attempted, the overall result becomes Failure, and the child's
                            // id, name and the latest baton message are recorded in the caller's
                            // PROCESS_DETAILS.
                            if (CompleteTask(loDsTaskUpdate) != ReturnCode.Success)
                            {
                                loFunRet = ReturnCode.Failure;
                                loTool.FillProcessDetails(roDsInput.Tables["PROCESS_DETAILS"], int.Parse(loTasksList.Tables[0].Rows[lnCtr]["TASK_ID"].ToString()), "Complete task.",
                                 Objects.Task, int.Parse(loTasksList.Tables[0].Rows[lnCtr]["TASK_ID"].ToString()),
                                 loTasksList.Tables[0].Rows[lnCtr]["TASK_NAME"].ToString(), ReturnCode.Failure,
                                 moBaton.Messages[moBaton.Messages.Count - 1]);
                            }
                        }
                    }
                    return loFunRet;

                }

                //Task validation
                if (ValidateCompleteTask(roDsInput) != ReturnCode.Success)
                {
                    return ReturnCode.Failure;
                }

                // Task updation - percenatage = 100 
                laParam = new List<string>();
                laSQL = new List<string>();
                laParam.Add(lnTaskId.ToString());
                laParam.Add(moBaton.msLoginName);

                // An unparsable PROCESS_ID leaves lnProcessId at 0, and that value is stamped on
                // every row built below.
                int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out lnProcessId);

                laCountParams = new List<SQL>();
                laCountParams.Add(new SQL()
                {
                    Query = CSQLManager.GetSQL(Modules.WBSDetails, (short)SQLBank.SQLBank.WQSQ.COMPLETETASK_CHILDTASK_STARTED),
                    Parameter = laParam
                }); ;

                // From this point, any return that leaves loRet at Failure makes the finally block
                // roll back the transaction.
                loTransc = loDb.DBTransaction(DBManager.DBTransactionCode.BeginTransaction);
                if (loTransc == ReturnCode.Failure)
                {
                    return ReturnCode.Failure;
                }

                loDsTaskUpdate = GetSchemaUpdateTask();
                if (loDsTaskUpdate == null || loDsTaskUpdate.Tables.Count < 1) return ReturnCode.Failure;

                // Changes for skipping percentage validation and edit security while complete task
                loDsTaskUpdate.Tables["INPUT_MAIN"].Columns.Add("SKIP_PERCENTAGE_VALIDATION", typeof(int));
                if (!loDsTaskUpdate.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                    loDsTaskUpdate.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                if (!roDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_ACT_FINISH_DATE"))
                    loDsTaskUpdate.Tables["INPUT_MAIN"].Columns.Add("SKIP_ACT_FINISH_DATE", typeof(int));

                loTaskRow = loDsTaskUpdate.Tables["INPUT_MAIN"].NewRow();
                loTaskRow["PROCESS_ID"] = lnProcessId;
                loTaskRow["TASK_ID"] = lnTaskId;
                loTaskRow["SKIP_PERCENTAGE_VALIDATION"] = 1;
                // Each skip flag is set to 1 only where the update schema actually has that
                // column.
                if (loDsTaskUpdate.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                    loTaskRow["SKIP_EDIT_SECURITY"] = 1;
                if (loDsTaskUpdate.Tables["INPUT_MAIN"].Columns.Contains("SKIP_ACT_FINISH_DATE"))
                    loTaskRow["SKIP_ACT_FINISH_DATE"] = 1;
                loDsTaskUpdate.Tables["INPUT_MAIN"].Rows.Add(loTaskRow);
                loDsTaskUpdate.AcceptChanges();
                loTaskRow = null;

                loTaskRow = loDsTaskUpdate.Tables["INPUT_TASK_DETAILS"].NewRow();
                loTaskRow["PROCESS_ID"] = lnProcessId;
                loTaskRow["PERCENT_COMPLETED"] = 100;
                // Actual finish and start dates are copied only when the input has the column and
                // a non-empty value. Otherwise the detail row leaves them unset.
                if (roDsInput.Tables["INPUT_MAIN"].Columns.Contains("ACT_FINISH_DATE") && roDsInput.Tables["INPUT_MAIN"].Rows[0]["ACT_FINISH_DATE"].ToString().Length > 0)
                {
                    loTaskRow["ACT_FINISH_DATE"] = roDsInput.Tables["INPUT_MAIN"].Rows[0]["ACT_FINISH_DATE"];
                }
                if (roDsInput.Tables["INPUT_MAIN"].Columns.Contains("ACT_START_DATE") && roDsInput.Tables["INPUT_MAIN"].Rows[0]["ACT_START_DATE"].ToString().Length > 0)
                {
                    loTaskRow["ACT_START_DATE"] = roDsInput.Tables["INPUT_MAIN"].Rows[0]["ACT_START_DATE"];
                }
                loDsTaskUpdate.Tables["INPUT_TASK_DETAILS"].Rows.Add(loTaskRow);
                loDsTaskUpdate.AcceptChanges();

                if (UpdateTask(ref loDsTaskUpdate) != ReturnCode.Success)
                {
                    return ReturnCode.Failure;
                }

                // Runs after UpdateTask so that the statement sees the task already at 100 percent
                // within the same transaction.
                if (loDb.ExecuteSQL(laCountParams) != ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CompleteTask, (short)ErrorCode.DBError), MessageLevel: (int)ErrorType.Information);
                    return ReturnCode.Failure;
                }

                // Fetching the workflow team of the given task id
                loDs = new DataSet();
                CSQLManager.MakeParm(ref loDs, "TASK_ID", DBManager.DataTypes.Number, lnTaskId.ToString(),
                    DBManager.DBOperators.OperatorEquals);
                // lnRunId first holds the task's workflow team id; a value above zero means the
                // task has a workflow team. The same variable is later reused for the run id.
                if (loDb.GetFieldValue<int>("WBS_DETAILS", "WF_TEAM_ID", ref lnRunId, loDs) != ReturnCode.Success)
                {
                    return ReturnCode.Failure;
                }

                // Tasks with a workflow team complete through their workflow run, while other
                // tasks process link constraints instead. If the team exists but no pending WF_RUN
                // row is found, neither step runs.
                if (lnRunId > 0)
                {
                    loDs = new DataSet();
                    CSQLManager.MakeParm(ref loDs, "OBJECT_ID", DBManager.DataTypes.Number, lnTaskId.ToString(),
                        DBManager.DBOperators.OperatorEquals);
                    CSQLManager.MakeParm(ref loDs, "OBJECT_TYPE", DBManager.DataTypes.CharacterVariableLength,
                        CSQLManager.GetObjectTypeCode(Objects.Task, Modules.Workflow),
                        DBManager.DBOperators.OperatorEquals);
                    CSQLManager.MakeParm(ref loDs, "STATUS", DBManager.DataTypes.Number, ((int)STAT.Pending).ToString(),
                        DBManager.DBOperators.OperatorEquals);

                    // Counts pending WF_RUN rows for this task, matched by object id, the workflow
                    // object type code for tasks, and the Pending status.
                    if (loDb.GetRowCount("WF_RUN", "WF_TEAM_ID", loDs) > 0)
                    {
                        laParam = new List<string>();
                        laParam.Add(lnTaskId.ToString());
                        laParam.Add(CSQLManager.GetObjectTypeCode(Objects.Task, Modules.Workflow));
                        laParam.Add(moBaton.msLoginName);
                        laCountParams = new List<SQL>();
                        // The workflow status query is narrowed to RUN_ID, ROUTING_ID and
                        // ROUTING_SUB_ID, and only its first row is used.
                        laCountParams.Add(new SQL()
                        {
                            Query = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Workflow,
                                (short)Workflow.WFQSQ.RUNNING_AND_COMPLETED_WORKFLOW_STATUS), "RUN_ID, ROUTING_ID, ROUTING_SUB_ID"),
                            Parameter = laParam
                        });

                        loParentTask = loDb.GetData(laCountParams, false);

                        if (loParentTask != null && loParentTask.Tables.Count > 0 && loParentTask.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(loParentTask.Tables[0].Rows[0]["RUN_ID"].ToString(), out lnRunId);
                            int.TryParse(loParentTask.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out lnRoutingId);
                            int.TryParse(loParentTask.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out lnSubRoutingId);

                            loPsOut = new DataSet();

                            loWorkflow = new CWorkflow(ref moBaton);

                            loFunRet = loWorkflow.GetInputSchema(Workflow.Operations.Complete, ref loPsOut);

                            if (loFunRet == ReturnCode.Failure)
                            {
                                return ReturnCode.Failure;
                            }

                            loDr = loPsOut.Tables["INPUT_MAIN"].NewRow();
                            loDr["PROCESS_ID"] = lnProcessId;
                            loDr["RUN_ID"] = lnRunId;
                            loDr["ROUTING_ID"] = lnRoutingId;
                            loDr["ROUTING_SUB_ID"] = lnSubRoutingId;
                            loDr["NEED_RELEASED_OBJECT"] = 1;
                            // The routing comment is the caller's REMARKS when it is non-empty,
                            // and a stock completion message otherwise.
                            loDr["ROUTING_COMMENTS"] = roDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString().Length > 0 ? roDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString() : CMsgManager.GetMessage(Modules.WBSDetails, (short)MSGM.CompleteTask);
                            loPsOut.Tables["INPUT_MAIN"].Rows.Add(loDr);

                            loFunRet = ReturnCode.Failure;
                            loFunRet = loWorkflow.WFOperations(Workflow.Operations.Complete, ref loPsOut, null);

                            // The workflow's PROCESS_DETAILS are handed back to the caller before
                            // the result is checked, so they are visible even when the workflow
                            // step fails. The table is copied when the caller has none and merged
                            // otherwise.
                            if (loPsOut.Tables.Contains("PROCESS_DETAILS"))
                            {
                                if (!roDsInput.Tables.Contains("PROCESS_DETAILS"))
                                    roDsInput.Tables.Add(loPsOut.Tables["PROCESS_DETAILS"].Copy());
                                else
                                    roDsInput.Tables["PROCESS_DETAILS"].Merge(loPsOut.Tables["PROCESS_DETAILS"]);
                            }
                            if (loFunRet == ReturnCode.Failure)
                            {
                                return ReturnCode.Failure;
                            }
                        }
                    }
                }
                else
                {
                    loRet = ProcessTaskLinkingConstraints(lnTaskId, Task.Start_Complete.Complete);
                    if (loRet == ReturnCode.Failure)
                    {
                        return ReturnCode.Failure;
                    }
                }

                loDs = new DataSet();
                CSQLManager.MakeParm(ref loDs, "TASK_ID", DBManager.DataTypes.Number, lnTaskId.ToString(),
                    DBManager.DBOperators.OperatorEquals);

                if (loDb.GetFieldValue<int>("WBS_DETAILS", "TASK_REVNO", ref lnRevNo, loDs) == ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBSDetails, (short)ErrorCode.InvalidTask), MessageLevel: (int)ErrorType.Information);
                    return loRet;
                }


                LogOperation(LogOperations.Complete, Objects.Task, lnTaskId, lnRevNo, "Task completed", -1, 0);

                // Success2 from the link-constraint processing is kept so the caller can tell it
                // apart. Every other value, including the untouched Failure default on the
                // workflow branch, becomes Success once the log is written.
                if (loRet != ReturnCode.Success2)
                {
                    loRet = ReturnCode.Success;
                }

                // Resetting loTransc before committing stops the finally block from committing
                // again or rolling back, whether or not the commit succeeds.
                if (loTransc == ReturnCode.Success)
                {
                    loTransc = ReturnCode.Failure;
                    if (loDb.DBTransaction(DBManager.DBTransactionCode.CommitTransaction) != ReturnCode.Success)
                    {
                        loTool.TransactionErrorLogger("Method Name : TaskScheduleAndStartWorkflow" + "\t" + " Transaction Commit Failed", null);
                        return ReturnCode.Failure;
                    }
                }

                // Scheduling
                CUtility loUtil = new CUtility(ref moBaton);

                // Requests rescheduling for the task's dates after the commit. The result of this
                // call is not checked.
                loUtil.ScheduledProcessRequest(lnTaskId, Objects.Task, (int)CEnumerator.DateTimeChangeType.DateChange, 0);

                UpdateWBSLastAccess(Objects.Task, lnTaskId);
                // Every path that reaches here returns plain Success; loRet matters only to the
                // finally block and to the return after the catch.
                return ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // The exception message is added to the baton messages. loRet is set to Failure
                // here, so an open transaction is rolled back.
                loRet = ReturnCode.Failure;
                // The exception text is passed as a parameter of the ExceptionCaught message.
                laErrors = new List<string>();
                laErrors.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WBSDetails, (short)ErrorCode.ExceptionCaught, laErrors), MessageLevel: (int)ErrorType.Information);
            }
            finally
            {
                if (loRet == ReturnCode.Success || loRet == ReturnCode.Success2)
                {
                    if (loTransc == ReturnCode.Success)
                    {
                        loTransc = ReturnCode.Failure;
                        if (loDb.DBTransaction(DBManager.DBTransactionCode.CommitTransaction) != ReturnCode.Success)
                        {
                            loTool.TransactionErrorLogger(METHOD_NAME + "\t" + " Transaction Commit Failed", null);
                            loRet = ReturnCode.Failure;
                        }
                    }
                }
                else
                {
                    if (loTransc == ReturnCode.Success)
                    {
                        loTransc = ReturnCode.Failure;
                        if (loDb.DBTransaction(DBManager.DBTransactionCode.RollBack) != ReturnCode.Success)
                        {
                            loTool.TransactionErrorLogger(METHOD_NAME + "\t" + " Transaction Rollback Failed", null);
                            loRet = ReturnCode.Failure;
                        }
                    }
                }

                // Trace-out runs on every exit path, including early returns and exceptions.
                loDiag.WrenchDiagnosis(DiagnosisTrigger.TraceOut);
                loDiag = null;
                loDb = null;
                laErrors = null;
                laSQL = null;
                laParam = null;
                loDsTaskUpdate = null;
                loTaskRow = null;
                loDs = null;
                loWorkflow = null;
                laCountParams = null;
            }
            // Reached only after the catch, where loRet is always Failure.
            return loRet;
        }
        #endregion

            #endregion

            #endregion
        }
}
