/*
 * Schedules every leaf task under a parent task, and optionally starts the workflows that are
 * waiting for them. The public method reads the parent's task rows and opens one database
 * transaction. For each non-summary row it calls ScheduleTask, which works out or corrects the
 * schedule, marks the plan approved and sets the status. It then sends a mail and logs the
 * operation, and commits everything as a single unit. A failure on one task stops the run and
 * rolls back all the tasks. Workflows are started only after the commit, so they run outside the
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Custom Methods
		/// <summary>
		/// Schedules one task and reports its new status through eTaskStatus: Execute if a NEW
		/// workflow run exists for the task, otherwise Scheduled. It returns Ok only after the
		/// schedule SQL and the batched status update have all succeeded. Most early exits add an
		/// error message to moBaton.Messages, and the caller reads that message back. The method
		/// runs on the caller's open transaction and never commits by itself.
		/// </summary>
		private CEnumerator.ReturnCode ScheduleTask(int iTaskId, DateTime dTPlanStartDate, 
                                                                DateTime dTPlanfinishDate,
                                                                    ref CEnumerator.Task.Status eTaskStatus)
        {
            // The StartOfMethod diagnosis here is paired with the EndOfMethod call in finally, so
            // every exit path is traced.
            CDiagnostics oDaignostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Stays NotOk until the very end, so every early return and any exception reports
            // failure.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.NotOk;
            System.Data.DataSet oDsParms = null;
            System.Data.DataSet oDsOriginalTask = null;
            System.Data.DataSet oDsCalendarInfo = null;
            List<string> oList = null;
            List<string> oSQLList = null;
            List<string> oSQLListTask = null;
            string sSql = string.Empty;
            string sSql1 = string.Empty;
            int iRunId = -1;
            int iTaskStatus = -1;
            int iPlanStatus = -1;
            int iParentId = -1;
            int iWbsId = -1;
            int iRuleDateAsSchStart = -1;
            DateTime dCurrentTime = new DateTime();
            DateTime dTStartTime = new DateTime();
            DateTime dTEndTime = new DateTime();
            int iOrderId = -1;
            int iProgressValueType = -1;
            CTools oTool = null;

            try
            {
                oDaignostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfMethod);
                // Ids below 1 are rejected before any database work, with the same message used
                // when no task row is found.
                if (iTaskId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                                               2, null), "",
                                                               CConst.Default_Value_Int,
                                                               CConst.Default_Value_Int,
                                                               string.Empty,
                                                               (int)CEnumerator.MessageType.Error);
                    return eReturnCode;
                }
                oDBManager = new CDBManager(ref moBaton);
                oTool = new CTools(ref moBaton);

                oList = new List<string>();
                oList.Add(iTaskId.ToString());
                oDsOriginalTask = new DataSet();
                // FilterFields narrows the task-detail query to the four columns read below.
                oDsOriginalTask = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                                                                                    (int)SqlStatements.WBS.SELECT_TASK_DETAILS_ON_ID,
                                                                                                        oList),
                                                                                "ORDER_ID,PARENT_ID,WBS_ID,PROGRESS_VALUE_TYPE"),
                                                    false);


                // An empty result means the task id does not exist, so scheduling stops with
                // message 2.
                if (oDsOriginalTask != null && oDsOriginalTask.Tables.Count > 0
                    && oDsOriginalTask.Tables[0].Rows.Count > 0)
                {
                    // If a value does not parse, int.TryParse leaves it at 0, not at its -1 start
                    // value.
                    int.TryParse(oDsOriginalTask.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                    int.TryParse(oDsOriginalTask.Tables[0].Rows[0]["PARENT_ID"].ToString(), out iParentId);
                    int.TryParse(oDsOriginalTask.Tables[0].Rows[0]["WBS_ID"].ToString(), out iWbsId);
                    int.TryParse(oDsOriginalTask.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressValueType);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                                               2, null), "",
                                                               CConst.Default_Value_Int,
                                                               CConst.Default_Value_Int,
                                                               string.Empty,
                                                               (int)CEnumerator.MessageType.Error);
                    return eReturnCode;
                }
                //To get the min rule date as sch start
                oDsParms = new System.Data.DataSet();
                // The order id read above is the key for both this MIN_RULE_DATE_AS_SCH_START
                // lookup and the calendar lookup below.
                CSQLManager.MakeParm(ref oDsParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                oDBManager.GetFieldValue<Int32>("ORDER_MASTER", "MIN_RULE_DATE_AS_SCH_START", ref iRuleDateAsSchStart, oDsParms);

                //Set start and end time
                CUtility oUtility = new CUtility(ref moBaton);
                // The current time comes from CTools as text and is parsed back. If parsing fails,
                // dCurrentTime becomes DateTime.MinValue.
                DateTime.TryParse(oTool.GetDate(CEnumerator.TimeAccuracy.Second), out dCurrentTime);
                oDsCalendarInfo = new System.Data.DataSet();
                // Fetches the order's calendar row for today. Its start and end times bound the
                // schedule that the SQL below computes.
                if (oUtility.GetCalendarDetailsOfTheDay(dCurrentTime, iOrderId, ref oDsCalendarInfo) != CEnumerator.ReturnCode.Ok)
                {
                    return eReturnCode;
                }
                // A day-specific START_TIME takes priority, and DAY_START_TIME is the fallback
                // when it is empty. END_TIME below follows the same rule.
                if (oDsCalendarInfo.Tables[0].Rows[0]["START_TIME"].ToString().Length > 0)
                {
                    DateTime.TryParse(oDsCalendarInfo.Tables[0].Rows[0]["START_TIME"].ToString(), out dTStartTime);
                }
                else
                {
                    DateTime.TryParse(oDsCalendarInfo.Tables[0].Rows[0]["DAY_START_TIME"].ToString(), out dTStartTime);
                }
                if (oDsCalendarInfo.Tables[0].Rows[0]["END_TIME"].ToString().Length > 0)
                {
                    DateTime.TryParse(oDsCalendarInfo.Tables[0].Rows[0]["END_TIME"].ToString(), out dTEndTime);
                }
                else
                {
                    DateTime.TryParse(oDsCalendarInfo.Tables[0].Rows[0]["DAY_END_TIME"].ToString(), out dTEndTime);
                }

                // The schedule is computed from scratch only when both plan dates are unset. If
                // either date is present, the existing schedule is auto-corrected instead.
                if (dTPlanStartDate == DateTime.MinValue && dTPlanfinishDate == DateTime.MinValue)
                {
                    //Calculate Schedule of the current task
                    oList = new List<string>();
                    oList.Add(iTaskId.ToString());
                    // A fixed format and the en-US culture keep the separators and digits the same
                    // whatever the server's culture is, so the SQL text stays stable.
                    oList.Add(dTStartTime.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US")));
                    oList.Add(dTEndTime.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US")));

                    if (iProgressValueType == (int)CEnumerator.Task.ProgressValueType.TodoCount)
                    {
                        sSql1 = CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                                        (int)SqlStatements.WBS.SUBMIT_TASK_SET_SCHEDULE_OF_THE_SELECTED_TASK_TODO_COUNT_WORK_DATE_WISE,
                                                            oList);
                    }
                    else
                    {
                        sSql1 = CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                                        (int)SqlStatements.WBS.SUBMIT_TASK_SET_SCHEDULE_OF_THE_SELECTED_TASK_WORK_DATE_WISE,
                                                            oList);
                    }

                    // A failed schedule update returns NotOk without adding a message of its own.
                    if (oDBManager.ExecuteSQL(sSql1) != CEnumerator.ReturnCode.Ok)
                    {
                        return eReturnCode;
                    }
                    // The estimated duration statement reuses the same parameter list as the
                    // schedule statement: task id, calendar start and calendar end. It runs after
                    // the schedule statement, which it follows.
                    sSql1 = CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                                    (int)SqlStatements.WBS.SUBMIT_TASK_SET_ESTIMATED_DURATION_OF_THE_SELECTED_TASK,
                                                        oList);
                    if (oDBManager.ExecuteSQL(sSql1) != CEnumerator.ReturnCode.Ok)
                    {
                        return eReturnCode;
                    }
                }
                else
                {
                    //for updation of schedule date of the existing task
                    if (AutoCorrectSchedules(iWbsId, iTaskId) != CEnumerator.ReturnCode.Ok)
                    {
                        // AutoCorrectSchedules works on the whole WBS around this task. If it
                        // fails, message 457 is added and scheduling stops.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 
                                                                            457, 
                                                                                null), "",
                                                                                    CConst.Default_Value_Int,
                                                                                        CConst.Default_Value_Int, 
                                                                                            string.Empty,
                                                                                                (int)CEnumerator.MessageType.Error);
                        return eReturnCode;
                    }
                    oList = new List<string>();
                    oList.Add(iTaskId.ToString());
                    // After auto-correction, the estimated duration is recomputed from the
                    // corrected dates, using only the task id.
                    sSql1 = CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                                    (int) SqlStatements.WBS.SUBMIT_TASK_UPDATE_ESTIMATED_DURATION_AFTER_AUTOCORRECT,
                                                        oList);
                    if (oDBManager.ExecuteSQL(sSql1) != CEnumerator.ReturnCode.Ok)
                    {
                        return eReturnCode;
                    }
                }

                //To get the workflow status
                oSQLList = new List<string>();
                oList = new List<string>();
                oList.Add(iTaskId.ToString());
                // This SELECT is the first statement in oSQLList, so it runs in the same batch as
                // the status and find-forward updates added later.
                oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                                    (int)SqlStatements.WBS.SUBMIT_TASK_SELECT_RUN_ID_OF_ACTIVE_WORKFLOW,
                                                        oList));
                oDsParms = new System.Data.DataSet();
                // Looks for a workflow run for this task with status NEW. If one is found, iRunId
                // becomes positive and the task is moved to Execute instead of Scheduled.
                CSQLManager.MakeParm(ref oDsParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Numeric, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsParms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Text, CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Task, CEnumerator.Modules.Workflow), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsParms, "STATUS", CEnumerator.DBManager.DataTypes.Numeric, CConst.RUN_STATUS_NEW.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // A lookup result equal to Min_id_err counts as a failed query (message 559). It
                // is not the same as "no run found", which leaves iRunId at -1.
                if ((int)oDBManager.GetFieldValue<int>("WF_RUN", "RUN_ID",
                                                        ref iRunId, oDsParms) == CConst.Min_id_err)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 559, null), "",
                                                                  CConst.Default_Value_Int,
                                                                      CConst.Default_Value_Int,
                                                                          string.Empty,
                                                                              (int)CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                oDsParms = new System.Data.DataSet();
                CSQLManager.MakeParm(ref oDsParms, "TASK_ID", CEnumerator.DBManager.DataTypes.Numeric, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // The current STATUS decides below whether the status column is rewritten at all.
                if ((int)oDBManager.GetFieldValue<int>("WBS_DETAILS", "STATUS",
                                                        ref iTaskStatus, oDsParms) == CConst.Min_id_err)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 515, null), "",
                                                                  CConst.Default_Value_Int,
                                                                      CConst.Default_Value_Int,
                                                                          string.Empty,
                                                                              (int)CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                oDsParms = new System.Data.DataSet();
                CSQLManager.MakeParm(ref oDsParms, "TASK_ID", CEnumerator.DBManager.DataTypes.Numeric, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // PLAN_STATUS is read separately, with the same TASK_ID filter and the same
                // failure message as STATUS.
                if ((int)oDBManager.GetFieldValue<int>("WBS_DETAILS", "PLAN_STATUS",
                                                        ref iPlanStatus, oDsParms) == CConst.Min_id_err)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 515, null), "",
                                                                  CConst.Default_Value_Int,
                                                                      CConst.Default_Value_Int,
                                                                          string.Empty,
                                                                              (int)CEnumerator.MessageType.Error);
                    return eReturnCode;
                }
                // A task whose plan is already OK is refused with message 94, so a task cannot be
                // approved twice.
                if (iPlanStatus == CConst.TASK_PLAN_STATUS_OK)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 94, null), "",
                                                                  CConst.Default_Value_Int,
                                                                      CConst.Default_Value_Int,
                                                                          string.Empty,
                                                                              (int)CEnumerator.MessageType.Error);
                    return eReturnCode;
                }
                // A fresh parameter set that collects the columns for the SET clause of the status
                // update.
                oDsParms = new System.Data.DataSet();
                //Resetting task status
                if (iRunId > 0 && iTaskStatus == (int)CEnumerator.Task.Status.New)
                {
                    // Only a task still in New gets a new status. For example, with iRunId 12 and
                    // status New it becomes Execute. A task in any other status keeps its STATUS
                    // unchanged, and only its plan fields are updated.
                    CSQLManager.MakeParm(ref oDsParms, "STATUS", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.Task.Status.Execute).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                }
                else if (iTaskStatus == (int)CEnumerator.Task.Status.New)
                {
                    // A New task with no pending run becomes Scheduled.
                    CSQLManager.MakeParm(ref oDsParms, "STATUS", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.Task.Status.Scheduled).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                }
                //Set Plan Status as OK and APPROVED BY AND APPROVED ON
                sSql = oTool.GetDate(CEnumerator.TimeAccuracy.Second, true);
                // sSql holds the current timestamp here. It becomes APPROVED_ON, next to the login
                // name as APPROVED_BY and PLAN_STATUS set to OK.
                CSQLManager.MakeParm(ref oDsParms, "PLAN_STATUS", CEnumerator.DBManager.DataTypes.Numeric, CConst.TASK_PLAN_STATUS_OK.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsParms, "APPROVED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oDsParms, "APPROVED_ON", CEnumerator.DBManager.DataTypes.Date, sSql, CEnumerator.DBManager.DBOperators.EqualTo);
                // GetSetStatement turns the collected parameters into a SET clause, and uses the
                // client time zone for the date value. sSql is then reused for this clause.
                sSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParms);

                //Update WBS_DETAILS operation
                oList = new List<string>();
                // The update statement gets the SET clause first and the task id second, in that
                // order.
                oList.Add(sSql);
                oList.Add(iTaskId.ToString());

                //Update TASK Query and save in SQL list
                oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                                    (int)SqlStatements.WBS.SUBMIT_TASK_UPDATE_STATUS, oList));

                //Update find forward of Job operation
                oList = new List<string>();
                // The inner find-forward statement is built from the task id alone. Its SQL text
                // is then passed as a parameter to the WBS-level conditional statement.
                oSQLListTask = new System.Collections.Generic.List<string>();
                oSQLListTask.Add(iTaskId.ToString());
                oList.Add(iWbsId.ToString());
                oList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)SqlStatements.WBS.EDIT_TASK_UPDATE_FIND_FORWARD, oSQLListTask));

                // The find-forward update is appended after the status update, so the task's new
                // status is already written when it runs.
                oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)SqlStatements.WBS.UPDATE_FIND_FORWARD_TASK_COND, oList));

                // The whole batch runs here: run-id select, status update and find-forward update.
                // Any failure reports SQL request message 26.
                if (oDBManager.ExecuteSQL(oSQLList) != CEnumerator.ReturnCode.Ok)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SQLRequest,
                                                              26, null), "",
                                                              CConst.Default_Value_Int,
                                                              CConst.Default_Value_Int,
                                                              string.Empty,
                                                              (int)CEnumerator.MessageType.Error);
                    return eReturnCode;
                }
                // The status reported to the caller depends only on whether a run exists. It is
                // reported even when STATUS was left unchanged above.
                if (iRunId > 0)
                {
                    eTaskStatus = CEnumerator.Task.Status.Execute;
                }
                else
                {
                    eTaskStatus = CEnumerator.Task.Status.Scheduled;
                }
                // Ok is set only after every step above has succeeded.
                eReturnCode = CEnumerator.ReturnCode.Ok;
            }
            catch (Exception ex)
            {
                // Any exception is turned into WBS message 1 carrying the exception text, and the
                // method returns NotOk.
                oList = new List<string>();
                oList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, oList), "",
                                                                CConst.Default_Value_Int,
                                                                    CConst.Default_Value_Int,
                                                                        string.Empty,
                                                                            (int)CEnumerator.MessageType.Error);
            }
            finally
            {
                // Closes the diagnosis opened at the start and drops the local references.
                oDaignostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod);
                oDaignostic = null;
                oDBManager = null;
                oDsParms = null;
                oSQLList = null;
                oList = null;
                oTool = null;
                oDsCalendarInfo = null;
                oDsOriginalTask = null;
            }
            return eReturnCode;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Schedules each leaf task returned for the parent TASK_ID in the main input table. If
        /// bStartWorkflow is true, it then starts the existing workflow. Per-task outcomes are
        /// written to the input's process-details table. The return is Ok, NotOk, Fatal_Error, or
        /// the result of StartExistingWorkflow.
        /// </summary>
        public CEnumerator.ReturnCode TaskScheduleAndStartWorkflow(DataSet oDsInput, bool bStartWorkflow)
		{
            CDiagnostics oDaignostic = new CDiagnostics(ref moBaton);
            // One CDBManager handles the start, commit and rollback of the transaction and all the
            // queries in between, so they share the same connection state.
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTool = new CTools(ref moBaton);

            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.NotOk;
            // Overwritten by each ScheduleTask call, so after the loop it holds the status of the
            // last task that was scheduled.
            CEnumerator.Task.Status eTaskStatus = CEnumerator.Task.Status.Scheduled;
            // Default means no transaction is open. It becomes Ok when the transaction starts and
            // goes back to Default once it is committed or rolled back, so the finally block never
            // ends it twice.
            CEnumerator.ReturnCode eInternalRetCode = CEnumerator.ReturnCode.Default;
            System.Data.DataSet oDsTask = null;
            System.Data.DataRow[] arrDr = null;
            DateTime dPlanStartDate = DateTime.MinValue;
            DateTime dPlanFinishDate = DateTime.MinValue;
            List<string> oList = null;
            List<string> oEmailList = null;
            string sMessage = string.Empty;
            string sTaskName = string.Empty;
            string sWorkOperationCode = string.Empty;
            int iTaskId = -1;
            int iWfTeamId = -1;
            int iParentId = -1;
            int iOrderId = -1;
            int iSystemId = -1;
            int iAreaCodeId = -1;
            bool bMailSErverExist = true;
            int iIsSummary = -1;

            int iWbsId = -1;
            CWorkflow oWorkflow = null;
            CMail oEmail = null;
            CUtility oUtility = new CUtility(ref moBaton);
            try
            {
                oDaignostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfMethod);

                // The input must contain the main table with a first row whose TASK_ID parses to 1
                // or more. That value is used as the parent id for the whole run.
                if (oDsInput == null || oDsInput.Tables.Count < 1 ||
                        !oDsInput.Tables.Contains(CConst.strInputMain) || oDsInput.Tables[CConst.strInputMain].Rows.Count < 1 ||
                            !int.TryParse(oDsInput.Tables[CConst.strInputMain].Rows[0][CConst.TASK_ID].ToString(), out iParentId) ||
                                iParentId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                                               2, null), "",
                                                               CConst.Default_Value_Int,
                                                               CConst.Default_Value_Int,string.Empty,
                                                               (int)CEnumerator.MessageType.Error);
                    return eReturnCode;
                }
                oWorkflow = new CWorkflow(ref moBaton);
                oEmail = new CMail(ref moBaton);

                // Input and permission checks run before the transaction opens, so a rejected
                // request leaves nothing to roll back.
                if (ValidateTaskScheduleAndStartWorkflow(oDsInput, bStartWorkflow) != CEnumerator.ReturnCode.Ok)
                {
                    return eReturnCode;
                }

                //Begin Transaction
                eInternalRetCode = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);
                // Only Fatal_Error aborts here. Any other result that is not Ok lets the run go on
                // without a transaction, and the commit and rollback steps later are skipped
                // because they require eInternalRetCode to be Ok.
                if (eInternalRetCode == CEnumerator.ReturnCode.Fatal_Error)
                {
                    return CEnumerator.ReturnCode.Fatal_Error;
                }

                // Despite its name, oEmailList carries the SQL for the task-details query at this
                // point.
                oEmailList = new List<string>();
                oList = new List<string>();
                oList.Add(iParentId.ToString());
                oEmailList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS,
                                                        (int)SqlStatements.WBS.INSERT_TASK_SELECT_TASK_DETAILS,
                                                            oList));
                // Every return from here on happens inside the open transaction. The finally block
                // rolls it back because eReturnCode is still NotOk.
                oDsTask = oDBManager.GetData(oEmailList, false);
                if (oDsTask == null || oDsTask.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SQLRequest,
                                                               26, null), "",
                                                               CConst.Default_Value_Int,
                                                               CConst.Default_Value_Int,
                                                               string.Empty,
                                                               (int)CEnumerator.MessageType.Error);
                    return eReturnCode;
                }
                // At least one row must have IS_SUMMARY = 0. A parent made only of summary tasks
                // is refused with message 364.
                if (oDsTask.Tables[0].Select("IS_SUMMARY = 0").Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS,
                                                              364, null), "",
                                                              CConst.Default_Value_Int,
                                                              CConst.Default_Value_Int,
                                                              string.Empty,
                                                              (int)CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                arrDr = oDsTask.Tables[0].Select();
                
                // This text labels the process-details rows, so the caller can tell a plain
                // schedule from a schedule with workflow start.
                if (bStartWorkflow == true)
                {
                    sWorkOperationCode = "Schedule and start workflow";
                }
                else
                {
                    sWorkOperationCode = "Schedule";
                }
                // Rows are processed in query order. The first task that fails to schedule ends
                // the loop, and the shared transaction rolls back the tasks that were already
                // scheduled.
                for (int iCount = 0; iCount < arrDr.Length; iCount++)
                {
                    
                    // Only rows marked IsTask are scheduled. Summary rows skip straight to the
                    // ScheduledProcessRequest call at the end of the loop body.
                    int.TryParse(arrDr[iCount]["IS_SUMMARY"].ToString(), out iIsSummary);
                    if (iIsSummary == (int)CEnumerator.Task.IsSummaryValues.IsTask)
                    { 
                        // The dates are reset for each row, so a blank date does not inherit the
                        // previous task's value and send ScheduleTask down the wrong branch.
                        dPlanStartDate = DateTime.MinValue;
                        dPlanFinishDate = DateTime.MinValue;
                        int.TryParse(arrDr[iCount]["TASK_ID"].ToString(), out iTaskId);
                        int.TryParse(arrDr[iCount]["WF_TEAM_ID"].ToString(), out iWfTeamId);
                        int.TryParse(arrDr[iCount]["WBS_ID"].ToString(), out iWbsId);
                        int.TryParse(arrDr[iCount]["ORDER_ID"].ToString(), out iOrderId);
                        int.TryParse(arrDr[iCount]["SYSTEM_ID"].ToString(), out iSystemId);
                        int.TryParse(arrDr[iCount]["AREACODE_ID"].ToString(), out iAreaCodeId);
                        sTaskName = arrDr[iCount]["TASK_NAME"].ToString();

                        // An empty date cell leaves the date at MinValue. When both dates are
                        // MinValue, ScheduleTask computes a new schedule.
                        if (arrDr[iCount]["PLAN_START_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse(arrDr[iCount]["PLAN_START_DATE"].ToString(), out dPlanStartDate);
                        }
                        if (arrDr[iCount]["PLAN_FINISH_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse(arrDr[iCount]["PLAN_FINISH_DATE"].ToString(), out dPlanFinishDate);
                        }
                        //To schedule
                        if (ScheduleTask(iTaskId, dPlanStartDate, dPlanFinishDate, ref eTaskStatus) != CEnumerator.ReturnCode.Ok)
                        {
                            // The failure is recorded against this task, together with the most
                            // recent message on moBaton, and then the method returns NotOk, which
                            // rolls back the transaction.
                            oTool.FillProcessDetails(oDsInput.Tables[CConst.strProcessDetails],
                                                        iTaskId,
                                                        sWorkOperationCode,
                                                        CEnumerator.Objects.Task,
                                                        iTaskId,
                                                        sTaskName,
                                                        CEnumerator.ReturnCode.NotOk,
                                                        moBaton.Messages[moBaton.Messages.Count - 1]);
                            return eReturnCode;
                        }
                        //Set Status as Scheduled
                        arrDr[iCount]["STATUS"] = (int)eTaskStatus;
                        //To Send E-Mail after it has been Scheduled
                        if (SendMailTaskSchedule(iTaskId, iWbsId) != CEnumerator.ReturnCode.Ok)
                        {
                            // A mail failure is recorded as a warning row and does not stop the
                            // loop, so the schedule is still committed.
                            oTool.FillProcessDetails(oDsInput.Tables[CConst.strProcessDetails],
                                                        iTaskId,
                                                        sWorkOperationCode,
                                                        CEnumerator.Objects.Task,
                                                        iTaskId,
                                                        sTaskName,
                                                        CEnumerator.ReturnCode.Warning,
                                                        moBaton.Messages[moBaton.Messages.Count - 1]);
                        }

                        //To Log Operation of Task
                        sMessage = "Task scheduled.";
                        // int.Parse throws on a revision number that is not numeric. The catch
                        // block then records the error and the finally block rolls back.
                        if (LogOperation(CEnumerator.LogOperations.TaskScheduled, CEnumerator.Objects.Task, iTaskId, int.Parse(arrDr[iCount][CConst.strTaskRevNo].ToString()), sMessage) != CEnumerator.ReturnCode.Ok)
                        {
                            // Like a mail failure, a logging failure only adds a warning row for
                            // this task.
                            oTool.FillProcessDetails(oDsInput.Tables[CConst.strProcessDetails],
                                                        iTaskId,
                                                        sWorkOperationCode,
                                                        CEnumerator.Objects.Task,
                                                        iTaskId,
                                                        sTaskName,
                                                        CEnumerator.ReturnCode.Warning,
                                                        moBaton.Messages[moBaton.Messages.Count - 1]);
                        }

                    }
                    // Raised for every row, summary rows included. Each one is requested with the
                    // Run workflow status and 0 as the last argument.
                    oUtility.ScheduledProcessRequest(Convert.ToInt32(arrDr[iCount]["TASK_ID"].ToString()),
                                                           CEnumerator.Objects.Task, (int)CEnumerator.WorkflowStatus.Run, 0);
                }
                
                //To Commit the Transaction
                if (bMailSErverExist == false)
                {
                    eReturnCode = CEnumerator.ReturnCode.Fatal_Error;
                    //Rollback Transaction
                    if (eInternalRetCode == CEnumerator.ReturnCode.Ok)
                    {
                        eInternalRetCode = CEnumerator.ReturnCode.Default;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Ok)
                        {
                            oTool.TransactionErrorLogger(CConst.strMethodName + nameof(TaskScheduleAndStartWorkflow) + CConst.strTabSpace + CConst.strRollbackError, null);
                            return CEnumerator.ReturnCode.Fatal_Error;
                        }
                    }
                    return eReturnCode;
                }
                else
                {
                    // At this point eReturnCode is still NotOk unless it was set to Warning, so it
                    // becomes Ok before the commit.
                    if (eReturnCode != CEnumerator.ReturnCode.Warning)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Ok;
                    }
                    //Commit Transaction
                    if (eInternalRetCode == CEnumerator.ReturnCode.Ok)
                    {
                        // Reset before committing, so the finally block does not try to commit or
                        // roll back again, even if this commit fails.
                        eInternalRetCode = CEnumerator.ReturnCode.Default;
                        // A failed commit returns Fatal_Error right away. Because eInternalRetCode
                        // is already Default, the finally block makes no rollback attempt.
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Ok)
                        {
                            oTool.TransactionErrorLogger(CConst.strMethodName + nameof(TaskScheduleAndStartWorkflow) + CConst.strTabSpace + CConst.strCommitError, null);
                            return CEnumerator.ReturnCode.Fatal_Error;
                        }
                    }
                }
                //Start Workflow for Tasks based on condition
                if (bStartWorkflow == true)
                {
                    // Only the status left by the last scheduled task is checked. A task moved to
                    // Execute already had a NEW run, so its workflow is not started here.
                    if (eTaskStatus == CEnumerator.Task.Status.New || eTaskStatus == CEnumerator.Task.Status.Scheduled)
                    {
                        // This runs after the commit, outside the transaction. Its result replaces
                        // eReturnCode, so a workflow failure is reported even though the schedules
                        // were saved.
                        eReturnCode = StartExistingWorkflow(ref oDsInput);
                    }
                }
                // The same process request is raised once more for the parent task, and then its
                // last-access information is updated.
                oUtility.ScheduledProcessRequest(iParentId, CEnumerator.Objects.Task, (int)CEnumerator.WorkflowStatus.Run, 0);
                UpdateWBSLastAccess(CEnumerator.Objects.Task, iParentId);
            }
            catch (Exception ex)
            {
                // An exception reports WBS message 1 with its text. eReturnCode stays NotOk, so
                // the finally block rolls back any open transaction.
                oEmailList = new List<string>();
                oEmailList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, oEmailList), "",
                                                                CConst.Default_Value_Int,
                                                                    CConst.Default_Value_Int,
                                                                        string.Empty,
                                                                            (int)CEnumerator.MessageType.Error);

            }
            finally
            {
                //End Transaction
                if (eReturnCode == CEnumerator.ReturnCode.Ok || eReturnCode == CEnumerator.ReturnCode.Warning)
                {
                    // Commits here only if a transaction is still open on a successful path. The
                    // commit inside try has normally already closed it.
                    if (eInternalRetCode == CEnumerator.ReturnCode.Ok)
                    {

                        eInternalRetCode = CEnumerator.ReturnCode.Default;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Ok)
                        {
                            oTool.TransactionErrorLogger(CConst.strMethodName + nameof(TaskScheduleAndStartWorkflow) + CConst.strTabSpace + CConst.strCommitError, null);
                            eReturnCode = CEnumerator.ReturnCode.Fatal_Error;
                        }
                    }
                }
                else
                {
                    // Every other outcome, such as an early return, an exception or NotOk, rolls
                    // back the open transaction. A failed rollback turns the result into
                    // Fatal_Error.
                    if (eInternalRetCode == CEnumerator.ReturnCode.Ok)
                    {
                        eInternalRetCode = CEnumerator.ReturnCode.Default;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Ok)
                        {
                            oTool.TransactionErrorLogger(CConst.strMethodName + nameof(TaskScheduleAndStartWorkflow) + CConst.strTabSpace + CConst.strRollbackError, null);
                            eReturnCode = CEnumerator.ReturnCode.Fatal_Error;
                        }
                    }
                }
                // Closes the diagnosis only after the transaction has been settled, so the trace
                // covers the commit or rollback too.
                oDaignostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod);
                oDaignostic = null;
                oDBManager = null;
                oTool = null;
                arrDr = null;
                oDsTask = null;
                oList = null;
                oEmailList = null;
                oWorkflow = null;
                oEmail = null;
            }
            return eReturnCode;
		}
        #endregion
    }
}
