/*
 * Reschedules the unfinished tasks of one WBS so that remaining work starts no earlier than a
 * requested date, then saves the new early dates, recomputes summary durations and runs the
 * late-date step. The single method reports progress through UpdateBulkOperationSS, sending back
 * on each call the BulkOperationId the previous call returned. After validating, locking the WBS,
 * loading calendars and the project start, and updating remaining durations, it loads the task
 * rows into odsData2. It then runs three passes over those rows: a forward pass over tasks with no
 * predecessor, a sweep over finished tasks not yet marked, and a queue-driven pass that schedules
 * each successor once IsAllParentsProcessed reports true for it. A row counts as processed when
 * its PROCESS_CODE holds this run's timestamp, and the passes and the helpers they call all read
 * and write that marker.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.WorkBreakdownStructure;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Methods
        #region Public
        /// <summary>
        /// Returns FAILED from any early exit: validation, locking, a reschedule date before the
        /// project start, a failed remaining-duration update, a failed task fetch, or a failed
        /// save. Returns SUCCESS when no task rows come back. Otherwise it returns the result of
        /// UpdateLateDates, which becomes ERROR if the final LogOperation call fails. An exception
        /// is caught and reported, and the method returns whatever screenReturnCode held at that
        /// moment.
        /// </summary>
        public CEnumerator.ReturnCode RescheduleUnCompletedTasks(RescheduleTaskDetails oRequest)
        {
            // Starts as FAILED so that every early return reports failure without setting it
            // first.
            CEnumerator.ReturnCode screenReturnCode = CEnumerator.ReturnCode.FAILED;
            // START is recorded at the top of the try block and END in the finally block, so the
            // two always pair up once the try block is entered.
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            DataSet odsData = new DataSet();
            List<string> liFilterValues = null;
            List<string> liMsgArgs = null;
            string lsSQL = string.Empty;
            int liProjectCalendarId = -1;
            int liTaskCalendarId = -1;
            BaseResponse scheduleResponse = new BaseResponse();
            DataSet odsData2 = new DataSet();
            DataTable odtPendingTasks = new DataTable();
            string lsProcessCode = string.Empty;
            DateTime ldtProjectStartDate = DateTime.MinValue;
            DateTime ldtMaxDate = DateTime.MinValue;
            DateTime ldtESD = DateTime.MinValue;
            DateTime ldtEFD = DateTime.MinValue;
            string lsTaskDependency = string.Empty;
            string lsTempTaskDependency = string.Empty;
            decimal dBudgetedDuration;
            decimal dRemainingDurationActual;
            decimal dRemainingDuration;
            // Marker for this run, for example "yyMMddHHmmssfff" gives 15 digits. It is passed to
            // GetUnCompletedTaskForReschedule and written into PROCESS_CODE to mark each row this
            // run has scheduled.
            string lsCurDateTime = System.DateTime.Now.ToString("yyMMddHHmmssfff");
            // Read position in loPendingTaskRows during the queue pass. Entries before it have
            // already had their successors examined.
            int liTaskProcessIndex = 0;
            int liTaskId = 0;
            // Used as a growing queue. Rows are appended while the queue pass reads it by index,
            // so it is never rebuilt or reordered.
            List<DataRow> loPendingTaskRows = null;
            int liTaskDeadlineFlag = 0;
            int liSummaryDuration = 0;
            decimal dSummaryDuration = 0;
            DataRow[] loUpdatableRows = null;
            DataRow[] loUpdatableRows1 = null;
            DataTable odtWBSDetails = new DataTable();
            DataSet odsWBSData = new DataSet();
            DataView odvData = new DataView();
            DateTime ldtEarlyStartDate = DateTime.MinValue;
            DateTime ldtEarlyFinishDate = DateTime.MinValue;
            bool allParentsProcessed = false;
            List<DataRow> loRows = null;
            int remainingCount = 0;
            int liSummaryTask = 0;
            int liSummaryUpdatedCount = 0;
            DataSet odsWBSLevels = new DataSet();
            DateTime ldtForecastStartDate = DateTime.MinValue;
            DateTime ldtForecastFinishDate = DateTime.MinValue;
            decimal dBDvar = 0;
            decimal dBD = 0;
            DateTime ldtLateStartDate = DateTime.MinValue;
            DateTime ldtLateFinishDate = DateTime.MinValue;
            DateTime ldtMaxEarlyFinishParents = DateTime.MinValue;
            DateTime ldtMinLateStartChild = DateTime.MinValue;
            DateTime ldtDate = DateTime.MinValue;
            DateTime ldtCurrentEarlyStartDate = DateTime.MinValue;
            DateTime ldtCurrentEarlyFinishDate = DateTime.MinValue;
            DateTime ldtTaskCalendarDate = DateTime.MinValue;
            decimal dRDVarianceInDays = 0;
            decimal dRDVarianceInDays2 = 0;
            DateTime ldtTargetDate = DateTime.MinValue;
            decimal dPercentCompleted;
            int taskCalendarId = -1;
            List<DateTime> occurrenceDates = null;
            ProjectCalendars oCalendarList = new ProjectCalendars();
            CalendarWeekDetails oTaskCalDetails = new CalendarWeekDetails();
            CalendarWeekDetails oProjectCalendar = new CalendarWeekDetails();
            BaseRequest loBaseReq = new Wrench_DataContract.Utilities.BaseRequest();
            // Passed unchanged as OperationId on every bulk-log update in this method.
            int liOperationId = 14;
            int projectCalendarId = 0;
            // Minus one marks the first log call. After that call it is replaced by the id that
            // UpdateBulkOperationSS returns.
            int liBulkOperationId = -1;
            int liStatus = 1;
            WBSBulkOperationLogRequest oLogRequest = new WBSBulkOperationLogRequest();
            WBSBulkOperationLogResponse oLogResponse = new WBSBulkOperationLogResponse();
            // Set only after LockUnlockWBS succeeds. The finally block reads it to decide whether
            // an unlock request is sent.
            bool lbWBSLocked = false;

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // The first progress entry is written before validation, so even a run that fails
                // validation leaves a log record.
                oLogRequest.WBSId = oRequest.WBSId;
                oLogRequest.OperationId = liOperationId;
                oLogRequest.Status = liStatus;
                oLogRequest.BulkOperationId = liBulkOperationId;
                oLogRequest.OperationMessage = "Validating data for rescheduling";
                oLogResponse = UpdateBulkOperationSS(oLogRequest);
                // Every log call below repeats this pattern: set the message, call, then keep the
                // returned id for the next call.
                oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;

                // Validation runs before the lock is taken. On failure, the finally block leaves
                // the lock alone.
                if (ValidateRescheduleUnCompletedTasks(oRequest) == CEnumerator.ReturnCode.FAILED)
                {
                    oLogRequest.OperationMessage = "Validation failed.";
                    oLogResponse = UpdateBulkOperationSS(oLogRequest);
                    oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;
                    return screenReturnCode;
                }

                // Lock request: IS_LOCKED set to 1 with PROCESS_ID 1. The unlock requests further
                // down use the same shape with IS_LOCKED set to 0.
                WBS oWBSDetails = new WBS();
                oWBSDetails.wbsHeader = new WBSHeader();
                oWBSDetails.wbsHeader.WBS_ID = oRequest.WBSId;
                oWBSDetails.wbsHeader.IS_LOCKED = 1;
                oWBSDetails.PROCESS_ID = 1;
                // The lock stays held for the whole reschedule. Once taken, the finally block
                // releases it on every exit path, including early returns and exceptions.
                if (LockUnlockWBS(oWBSDetails, 1) == CEnumerator.ReturnCode.FAILED)
                {
                    oLogRequest.OperationMessage = "Failed to lock WBS.";
                    oLogResponse = UpdateBulkOperationSS(oLogRequest);
                    oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;
                    return screenReturnCode;
                }
                lbWBSLocked = true;

                //To fetch manage constraints
                DataTable odtManageConstraints = new DataTable();
                odtManageConstraints.Columns.Add("TASK_ID", typeof(int));
                odtManageConstraints.Columns.Add("CONSTRAINT_TYPE", typeof(int));
                odtManageConstraints.Columns.Add("CONSTRAINT_DATE", typeof(DateTime));

                //Fetching main project calendars
                oCalendarList = GetCalendars();

                //Fetching project calendar id & start date
                CDBManager oDB = new CDBManager(ref moBaton);
                // The WBS id is the only filter value. FilterFields narrows the query to the two
                // columns read next.
                liFilterValues = new List<string> { oRequest.WBSId.ToString() };
                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1, liFilterValues);
                lsSQL = CSQLManager.FilterFields(lsSQL, "CALENDAR_ID,START_DATE");
                odsData = oDB.GetData(lsSQL);

                // When no row comes back, the calendar id stays -1 and the start date stays
                // DateTime.MinValue. That minimum date then passes the start-date check below, and
                // the later default start becomes 0001-01-01 08:00.
                if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(odsData.Tables[0].Rows[0]["CALENDAR_ID"].ToString(), out liProjectCalendarId);
                    DateTime.TryParse(odsData.Tables[0].Rows[0]["START_DATE"].ToString(), out ldtProjectStartDate);
                }

                projectCalendarId = liProjectCalendarId; //Project calendar id to be stored in scheduler
                // Both variables start as the project calendar. oTaskCalDetails is never
                // reassigned after this, so each loop copies it back into oProjectCalendar before
                // it looks for a task-specific calendar.
                oProjectCalendar = oCalendarList.ProjectCalendarList.Where(x => x.CalendarId == projectCalendarId).FirstOrDefault();
                oTaskCalDetails = oCalendarList.ProjectCalendarList.Where(x => x.CalendarId == projectCalendarId).FirstOrDefault();

                // A reschedule date earlier than the project start ends the run with FAILED. The
                // finally block then releases the lock.
                if (ldtProjectStartDate > oRequest.UncompletedTaskDate)
                {
                    oLogRequest.OperationMessage = "Reschedule date should be greater than Project start date";
                    oLogResponse = UpdateBulkOperationSS(oLogRequest);
                    oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;
                    return screenReturnCode;
                }

                oLogRequest.OperationMessage = "Processing data for rescheduling";
                oLogResponse = UpdateBulkOperationSS(oLogRequest);
                oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;

                // Must succeed before the task rows are fetched. A failure returns FAILED, and the
                // finally block unlocks.
                if (UpdateRemainingDuration(oRequest) != CEnumerator.ReturnCode.SUCCESS)
                {
                    oLogRequest.OperationMessage = "Failed to update remaining duration.";
                    oLogResponse = UpdateBulkOperationSS(oLogRequest);
                    oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;
                    return screenReturnCode;
                }

                //Fetching Tasks to process
                if (GetUnCompletedTaskForReschedule(oRequest, lsCurDateTime, ref odsData2) != CEnumerator.ReturnCode.SUCCESS)
                {
                    oLogRequest.OperationMessage = "Failed to get uncompleted task for rescheduling.";
                    oLogResponse = UpdateBulkOperationSS(oLogRequest);
                    oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;
                    return screenReturnCode;
                }

                // An empty result is not an error: the else branch at the end logs that no tasks
                // are enabled and returns SUCCESS.
                if (odsData2 != null && odsData2.Tables.Count > 0 && odsData2.Tables[0].Rows.Count > 0)
                {
                    //Columns in dataset to process scheduling
                    odsData2.Tables[0].Columns.Add("EARLY_START_DATE", typeof(DateTime));
                    odsData2.Tables[0].Columns.Add("EARLY_FINISH_DATE", typeof(DateTime));
                    odsData2.Tables[0].Columns.Add("RESCHEDULED_DURATION", typeof(decimal));
                    odsData2.Tables[0].Columns.Add("OPERATION_ID", typeof(int));
                    odsData2.Tables[0].Columns.Add("RESUME_DATE", typeof(DateTime));
                    odsData2.Tables[0].Columns.Add("RESCHEDULE_START_DATE", typeof(DateTime));
                    odsData2.Tables[0].Columns.Add("RESCHEDULE_PERCENT_COMPLETE", typeof(decimal));
                    //Columns in dataset to process scheduling

                    //Updating ES & EF dates for wbs completed tasks in temporary location
                    loUpdatableRows = odsData2.Tables[0].Select("PROCESS_CODE IS NOT NULL AND PROCESS_CODE <> '' AND  ACT_FINISH_DATE IS NOT NULL");
                    foreach (DataRow odrRow in loUpdatableRows)
                    {
                        odrRow["EARLY_START_DATE"] = odrRow["ACT_START_DATE"];
                        odrRow["EARLY_FINISH_DATE"] = odrRow["ACT_FINISH_DATE"];
                        odrRow["PROCESS_CODE"] = lsCurDateTime;
                    }

                    //Fetching pending tasks for Scheduling
                    loPendingTaskRows = odsData2.Tables[0].Select("PRE_TASK_ID IS NULL AND PROCESS_CODE = ''").ToList();
                    int liCount = loPendingTaskRows.Count;

                    //Forward Pass
                    for (int liRow = 0; liRow < liCount; liRow++)
                    {
                        //Resetting variables
                        int.TryParse(loPendingTaskRows[liRow]["TASK_ID"].ToString(), out liTaskId); //Current Task
                        // Every per-task value is reset so that nothing carries over from the
                        // previous row. A field that is missing or fails to parse leaves zero or
                        // DateTime.MinValue.
                        ldtMaxDate = DateTime.MinValue;
                        ldtESD = DateTime.MinValue;
                        ldtEFD = DateTime.MinValue;
                        ldtTaskCalendarDate = DateTime.MinValue;
                        // Defaults to the project calendar. It is replaced below only when the row
                        // has a positive TASK_CALENDAR_ID, and an id with no matching calendar
                        // gives null.
                        oProjectCalendar = oTaskCalDetails;
                        ldtTargetDate = DateTime.MinValue;
                        dRemainingDurationActual = 0;
                        dBudgetedDuration = 0;
                        dRemainingDurationActual = 0;
                        dPercentCompleted = 0;
                        dRDVarianceInDays2 = 0;
                        //Resetting variables

                        //Checking for currently in progress tasks
                        if (loPendingTaskRows[liRow]["ACT_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(loPendingTaskRows[liRow]["ACT_START_DATE"].ToString()))
                        {
                            DateTime.TryParse(loPendingTaskRows[liRow]["ACT_START_DATE"].ToString(), out ldtESD);
                        }
                        //Checking for actual finish dates
                        if (loPendingTaskRows[liRow]["ACT_FINISH_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(loPendingTaskRows[liRow]["ACT_FINISH_DATE"].ToString()))
                        {
                            DateTime.TryParse(loPendingTaskRows[liRow]["ACT_FINISH_DATE"].ToString(), out ldtEFD);
                        }
                        //Getting budgeted duration
                        if (loPendingTaskRows[liRow]["BUDGETED_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(loPendingTaskRows[liRow]["BUDGETED_DURATION"].ToString()))
                        {
                            decimal.TryParse(loPendingTaskRows[liRow]["BUDGETED_DURATION"].ToString(), out dBudgetedDuration);
                        }
                        //Getting actual remaining duration
                        if (loPendingTaskRows[liRow]["REMAINING_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(loPendingTaskRows[liRow]["REMAINING_DURATION"].ToString()))
                        {
                            decimal.TryParse(loPendingTaskRows[liRow]["REMAINING_DURATION"].ToString(), out dRemainingDurationActual);
                        }
                        //Getting progress %
                        if (loPendingTaskRows[liRow]["PERCENT_COMPLETED"] != DBNull.Value && !string.IsNullOrWhiteSpace(loPendingTaskRows[liRow]["PERCENT_COMPLETED"].ToString()))
                        {
                            decimal.TryParse(loPendingTaskRows[liRow]["PERCENT_COMPLETED"].ToString(), out dPercentCompleted);
                        }
                        //Getting task calendar data
                        if (loPendingTaskRows[liRow]["TASK_CALENDAR_ID"] != DBNull.Value && !string.IsNullOrWhiteSpace(loPendingTaskRows[liRow]["TASK_CALENDAR_ID"].ToString()))
                        {
                            int.TryParse(loPendingTaskRows[liRow]["TASK_CALENDAR_ID"].ToString(), out taskCalendarId);

                            if (taskCalendarId > 0)
                            {
                                oProjectCalendar = oCalendarList.ProjectCalendarList.Where(x => x.CalendarId == taskCalendarId).FirstOrDefault();
                            }
                        }

                        // Computes the signed shift for a started, unfinished task that began
                        // before the reschedule date. Only tasks with progress above zero qualify,
                        // or any task when RescheduleZeroTasks is set.
                        if (dPercentCompleted != 100) //Tasks not completed
                        {
                            if (dPercentCompleted > 0 || oRequest.RescheduleZeroTasks) //Tasks in progress
                            {
                                if (ldtESD != DateTime.MinValue)  //Actual start date not null
                                {
                                    if ((oRequest.UncompletedTaskDate) > ldtESD)  //Is UnCompleted Date greater than Actual Start Date
                                    {
                                        // Work already done equals budgeted minus remaining. For
                                        // example, 10 budgeted and 4 remaining gives 6.
                                        // GetScheduleDate then finds where those 6 units end on
                                        // the task calendar, counting from the actual start.
                                        dRDVarianceInDays2 = (dBudgetedDuration - dRemainingDurationActual);
                                        ldtTaskCalendarDate = GetScheduleDate(oProjectCalendar, ldtESD, dRDVarianceInDays2, false, false, false);
                                        // The duration is always measured from the earlier date to
                                        // the later one. The sign is restored on the next lines:
                                        // if GetDurationFromStartFinishDates returns 3 and the
                                        // reschedule date is the earlier of the two dates, the
                                        // stored variance is -3.
                                        dRDVarianceInDays2 = GetDurationFromStartFinishDates(oProjectCalendar, ldtTaskCalendarDate < oRequest.UncompletedTaskDate ? ldtTaskCalendarDate : oRequest.UncompletedTaskDate, ldtTaskCalendarDate > oRequest.UncompletedTaskDate ? ldtTaskCalendarDate : oRequest.UncompletedTaskDate);
                                        if (oRequest.UncompletedTaskDate < ldtTaskCalendarDate)
                                        {
                                            dRDVarianceInDays2 = 0 - dRDVarianceInDays2;
                                        }
                                    }
                                }
                            }
                        }

                        // Derives a finish for tasks that have started but have no actual finish.
                        // Once this sets ldtEFD, the task takes the started-task branch further
                        // down instead of the not-started branch.
                        if (ldtEFD == DateTime.MinValue)
                        {
                            if (ldtESD != DateTime.MinValue)  //Actual start date not null
                            {
                                if (dPercentCompleted >= 0 && dPercentCompleted < 100)  //It's Inprogress
                                {
                                    // An in-progress task that started before the reschedule date
                                    // resumes at that date with only its remaining duration, and
                                    // the reschedule date is kept as the target date. Every other
                                    // case runs the full budgeted duration from the actual start.
                                    if ((oRequest.UncompletedTaskDate) > ldtESD)
                                    {
                                        if (dPercentCompleted > 0 || oRequest.RescheduleZeroTasks) //Tasks in progress
                                        {
                                            ldtEFD = GetScheduleDate(oProjectCalendar, oRequest.UncompletedTaskDate, dRemainingDurationActual, false, false, false);
                                            ldtTargetDate = oRequest.UncompletedTaskDate;
                                        }
                                        else
                                        {
                                            ldtEFD = GetScheduleDate(oProjectCalendar, ldtESD, dBudgetedDuration, false, false, false);
                                        }
                                    }
                                    else
                                    {
                                        ldtEFD = GetScheduleDate(oProjectCalendar, ldtESD, dBudgetedDuration, false, false, false);
                                    }
                                }
                                else
                                {
                                    // Reached when the percent is below 0 or is 100 or more with
                                    // no actual finish. The budgeted duration is then counted from
                                    // the actual start.
                                    ldtEFD = GetScheduleDate(oProjectCalendar, ldtESD, dBudgetedDuration, false, false, false);
                                }
                            }
                        }

                        // Tasks with neither an actual start nor an actual finish take their start
                        // from FORECAST_START_DATE, or from the project start when that field is
                        // empty.
                        if (ldtEFD == DateTime.MinValue)  //Actual finish date is null
                        {
                            ldtMaxEarlyFinishParents = DateTime.MinValue;
                            ldtMaxDate = DateTime.MinValue;
                            // A positive CONSTRAINT_TYPE makes this task go through
                            // ManageConstraintsEarlyDates after its dates are written.
                            int.TryParse(loPendingTaskRows[liRow]["CONSTRAINT_TYPE"].ToString(), out liTaskDeadlineFlag);

                            //Forecast start date
                            if (loPendingTaskRows[liRow]["FORECAST_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(loPendingTaskRows[liRow]["FORECAST_START_DATE"].ToString()))
                            {
                                DateTime.TryParse(loPendingTaskRows[liRow]["FORECAST_START_DATE"].ToString(), out ldtMaxDate);

                                // The start moves to the reschedule date only for tasks with
                                // progress, or for any task when RescheduleZeroTasks is set. A
                                // zero-percent task without that flag keeps an earlier forecast
                                // start.
                                if (ldtMaxDate < oRequest.UncompletedTaskDate)
                                {
                                    if (dPercentCompleted > 0 || oRequest.RescheduleZeroTasks) //Tasks in progress
                                    {
                                        ldtMaxDate = oRequest.UncompletedTaskDate;

                                        // When the moved start conflicts with the task's
                                        // constraint, the task is recorded with constraint type 5
                                        // and the reschedule date. That row is saved later by
                                        // UpdateTaskConstraint.
                                        if (CheckConstraintViolated(liTaskId, ldtMaxDate, ref odsData2, oProjectCalendar, oRequest.UncompletedTaskDate) == true)
                                        {
                                            //Adding task to process the constraint date
                                            DataRow oRow = odtManageConstraints.NewRow();
                                            oRow["TASK_ID"] = liTaskId;
                                            oRow["CONSTRAINT_TYPE"] = 5;
                                            oRow["CONSTRAINT_DATE"] = oRequest.UncompletedTaskDate;
                                            odtManageConstraints.Rows.Add(oRow);
                                            //To be processed in the later process phase
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The default start is the project start date at 08:00. The time
                                // of day in the stored start date is discarded.
                                ldtMaxDate = new DateTime(ldtProjectStartDate.Year, ldtProjectStartDate.Month, ldtProjectStartDate.Day, 8, 0, 0); //Project Start Date (Default)

                                if (ldtMaxDate < oRequest.UncompletedTaskDate)
                                {
                                    if (dPercentCompleted > 0 || oRequest.RescheduleZeroTasks) //Tasks in progress
                                    {
                                        ldtMaxDate = oRequest.UncompletedTaskDate;

                                        //Adding task to process the constraint date
                                        if (CheckConstraintViolated(liTaskId, ldtMaxDate, ref odsData2, oProjectCalendar, oRequest.UncompletedTaskDate) == true)
                                        {
                                            DataRow oRow = odtManageConstraints.NewRow();
                                            oRow["TASK_ID"] = liTaskId;
                                            oRow["CONSTRAINT_TYPE"] = 5;
                                            oRow["CONSTRAINT_DATE"] = oRequest.UncompletedTaskDate;
                                            odtManageConstraints.Rows.Add(oRow);
                                            //To be processed in the later process phase
                                        }
                                    }
                                }
                            }

                            if (loPendingTaskRows[liRow]["BUDGETED_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(loPendingTaskRows[liRow]["BUDGETED_DURATION"].ToString()))
                            {
                                decimal.TryParse(loPendingTaskRows[liRow]["BUDGETED_DURATION"].ToString(), out dBudgetedDuration);
                            }

                            // Finish equals the chosen start plus the full budgeted duration on
                            // the task calendar.
                            ldtEFD = GetScheduleDate(oProjectCalendar, ldtMaxDate, dBudgetedDuration, false, false, false);

                            // Only this row receives the dates and the marker here. The
                            // started-task branch below also copies its results to every row with
                            // the same TASK_ID.
                            loPendingTaskRows[liRow]["EARLY_START_DATE"] = ldtMaxDate;
                            loPendingTaskRows[liRow]["EARLY_FINISH_DATE"] = ldtEFD;
                            loPendingTaskRows[liRow]["PROCESS_CODE"] = lsCurDateTime;

                            // The result of ManageConstraintsEarlyDates is cast into
                            // liSummaryTask. Later steps reassign that variable before it is
                            // tested.
                            if (liTaskDeadlineFlag > 0)
                            {
                                liSummaryTask = -1;
                                liSummaryTask = (int)ManageConstraintsEarlyDates(liTaskId, ref odsData2, lsCurDateTime, oProjectCalendar, oRequest.UncompletedTaskDate);
                            }
                        }
                        else
                        {
                            // Started tasks keep their actual or derived start and finish. They
                            // also store the variance computed above, which is zero unless the
                            // shift block ran.
                            loPendingTaskRows[liRow]["EARLY_START_DATE"] = ldtESD;
                            loPendingTaskRows[liRow]["EARLY_FINISH_DATE"] = ldtEFD;
                            loPendingTaskRows[liRow]["RESCHEDULED_DURATION"] = dRDVarianceInDays2;
                            loPendingTaskRows[liRow]["PROCESS_CODE"] = lsCurDateTime;

                            // The target date is set only when an in-progress task was resumed at
                            // the reschedule date. Only then are the resume date, reschedule start
                            // and percent recorded.
                            if (ldtTargetDate != DateTime.MinValue)
                            {
                                loPendingTaskRows[liRow]["RESUME_DATE"] = ldtTargetDate;
                                loPendingTaskRows[liRow]["RESCHEDULE_START_DATE"] = ldtTargetDate;
                                loPendingTaskRows[liRow]["RESCHEDULE_PERCENT_COMPLETE"] = dPercentCompleted;
                            }

                            //Assigning rescheduled duration for parent overall system
                            //Also maintaining updated dates
                            loUpdatableRows1 = odsData2.Tables[0].Select("TASK_ID = '" + liTaskId.ToString() + "'");
                            foreach (DataRow odrRow in loUpdatableRows1)
                            {
                                odrRow["EARLY_START_DATE"] = ldtESD;
                                odrRow["EARLY_FINISH_DATE"] = ldtEFD;
                                odrRow["RESCHEDULED_DURATION"] = dRDVarianceInDays2;
                                odrRow["PROCESS_CODE"] = lsCurDateTime;

                                if (ldtTargetDate != DateTime.MinValue)
                                {
                                    odrRow["RESUME_DATE"] = ldtTargetDate;
                                    odrRow["RESCHEDULE_START_DATE"] = ldtTargetDate;
                                    odrRow["RESCHEDULE_PERCENT_COMPLETE"] = dPercentCompleted;
                                }
                            }
                            //Assigning rescheduled duration for parent overall system
                            //Also maintaining updated dates
                        }
                    }
                    //Forward Pass


                    //Rescheduling parents in progress whose child are not rescheduled
                    List<DataRow> loParentRows = odsData2.Tables[0].Select("ACT_START_DATE IS NOT NULL AND ACT_FINISH_DATE IS NOT NULL").ToList();
                    for (int liRow = 0; liRow < loParentRows.Count; liRow++)
                    {
                        // DataRow returns DBNull rather than null, and DBNull.ToString() is empty,
                        // so a DBNull PROCESS_CODE is treated as unprocessed.
                        if (loParentRows[liRow]["PROCESS_CODE"] == null || string.IsNullOrWhiteSpace(loParentRows[liRow]["PROCESS_CODE"].ToString()))
                        {
                            int.TryParse(loParentRows[liRow]["TASK_ID"].ToString(), out liTaskId);

                            //Resetting variables
                            ldtESD = DateTime.MinValue;
                            ldtEFD = DateTime.MinValue;
                            ldtTaskCalendarDate = DateTime.MinValue;
                            oProjectCalendar = oTaskCalDetails;
                            ldtTargetDate = DateTime.MinValue;
                            dRemainingDurationActual = 0;
                            dBudgetedDuration = 0;
                            dRemainingDurationActual = 0;
                            dPercentCompleted = 0;
                            dRDVarianceInDays2 = 0;
                            //Resetting variables

                            //Checking for currently in progress tasks
                            if (loParentRows[liRow]["ACT_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(loParentRows[liRow]["ACT_START_DATE"].ToString()))
                            {
                                DateTime.TryParse(loParentRows[liRow]["ACT_START_DATE"].ToString(), out ldtESD);
                            }
                            //Checking for actual finish dates
                            if (loParentRows[liRow]["ACT_FINISH_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(loParentRows[liRow]["ACT_FINISH_DATE"].ToString()))
                            {
                                DateTime.TryParse(loParentRows[liRow]["ACT_FINISH_DATE"].ToString(), out ldtEFD);
                            }
                            //Getting budgeted duration
                            if (loParentRows[liRow]["BUDGETED_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(loParentRows[liRow]["BUDGETED_DURATION"].ToString()))
                            {
                                decimal.TryParse(loParentRows[liRow]["BUDGETED_DURATION"].ToString(), out dBudgetedDuration);
                            }
                            //Getting actual remaining duration
                            if (loParentRows[liRow]["REMAINING_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(loParentRows[liRow]["REMAINING_DURATION"].ToString()))
                            {
                                decimal.TryParse(loParentRows[liRow]["REMAINING_DURATION"].ToString(), out dRemainingDurationActual);
                            }
                            //Getting progress %
                            if (loParentRows[liRow]["PERCENT_COMPLETED"] != DBNull.Value && !string.IsNullOrWhiteSpace(loParentRows[liRow]["PERCENT_COMPLETED"].ToString()))
                            {
                                decimal.TryParse(loParentRows[liRow]["PERCENT_COMPLETED"].ToString(), out dPercentCompleted);
                            }
                            //Getting task calendar data
                            if (loParentRows[liRow]["TASK_CALENDAR_ID"] != DBNull.Value && !string.IsNullOrWhiteSpace(loParentRows[liRow]["TASK_CALENDAR_ID"].ToString()))
                            {
                                int.TryParse(loParentRows[liRow]["TASK_CALENDAR_ID"].ToString(), out taskCalendarId);

                                if (taskCalendarId > 0)
                                {
                                    oProjectCalendar = oCalendarList.ProjectCalendarList.Where(x => x.CalendarId == taskCalendarId).FirstOrDefault();
                                }
                            }

                            if (ldtESD != DateTime.MinValue && ldtEFD != DateTime.MinValue)
                            {
                                loParentRows[liRow]["EARLY_START_DATE"] = ldtESD;
                                loParentRows[liRow]["EARLY_FINISH_DATE"] = ldtEFD;
                                loParentRows[liRow]["RESCHEDULED_DURATION"] = dRDVarianceInDays2;
                                loParentRows[liRow]["PROCESS_CODE"] = lsCurDateTime;

                                loUpdatableRows1 = odsData2.Tables[0].Select("TASK_ID = '" + liTaskId.ToString() + "'");
                                foreach (DataRow odrRow in loUpdatableRows1)
                                {
                                    odrRow["EARLY_START_DATE"] = ldtESD;
                                    odrRow["EARLY_FINISH_DATE"] = ldtEFD;
                                    odrRow["RESCHEDULED_DURATION"] = dRDVarianceInDays2;
                                    odrRow["PROCESS_CODE"] = lsCurDateTime;
                                }

                                // Only tasks that are someone's predecessor are queued. liCount is
                                // updated so that the queue pass also covers the appended rows.
                                loRows = odsData2.Tables[0].Select("PRE_TASK_ID = " + liTaskId.ToString()).ToList();
                                if (loRows != null && loRows.Count > 0)
                                {
                                    loPendingTaskRows.Add(loParentRows[liRow]);
                                    liCount = loPendingTaskRows.Count;
                                }
                            }
                        }
                    }

                    oLogRequest.OperationMessage = "Scheduled all parent tasks";
                    oLogResponse = UpdateBulkOperationSS(oLogRequest);
                    oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;

                    // When nothing was queued, no dates are saved and the method returns FAILED,
                    // after the finally block unlocks.
                    if (odsData2 != null && odsData2.Tables.Count > 0 && odsData2.Tables[0].Rows.Count > 0 && loPendingTaskRows != null && loPendingTaskRows.Count > 0)
                    {
                        //Back Word Pass
                        while (liTaskProcessIndex < liCount)
                        {
                            loUpdatableRows = odsData2.Tables[0].Select("PRE_TASK_ID = " + Convert.ToString(loPendingTaskRows[liTaskProcessIndex]["TASK_ID"]));
                            foreach (DataRow odrRow in loUpdatableRows)
                            {
                                int.TryParse(odrRow["TASK_ID"].ToString(), out liTaskId);

                                // Only rows without a marker are scheduled, so a successor already
                                // handled through another predecessor is left alone.
                                if (odrRow["PROCESS_CODE"] == null || string.IsNullOrWhiteSpace(odrRow["PROCESS_CODE"].ToString()))
                                {
                                    // An IS_SUMMARY value of zero, or an unparseable one, means an
                                    // ordinary task. Summary tasks are not given dates here; their
                                    // durations are recomputed later from odsWBSLevels.
                                    int.TryParse(odrRow["IS_SUMMARY"].ToString(), out liSummaryTask);
                                    if (liSummaryTask == 0)
                                    {
                                        // A task whose predecessors are not all processed is
                                        // skipped for now. It is looked at again when one of its
                                        // other predecessors is dequeued, because it then shows up
                                        // in that predecessor's successor select.
                                        allParentsProcessed = IsAllParentsProcessed(liTaskId, ref odsData2);
                                        if (allParentsProcessed)
                                        {
                                            ldtLateStartDate = DateTime.MinValue;
                                            ldtLateFinishDate = DateTime.MinValue;
                                            ldtESD = DateTime.MinValue;
                                            dBDvar = 0;
                                            dBD = 0;
                                            dRDVarianceInDays = 0;
                                            dRDVarianceInDays2 = 0;
                                            ldtTaskCalendarDate = DateTime.MinValue;
                                            oProjectCalendar = oTaskCalDetails;
                                            ldtTargetDate = DateTime.MinValue;
                                            dRemainingDurationActual = 0;
                                            dBudgetedDuration = 0;
                                            dRemainingDurationActual = 0;
                                            dPercentCompleted = 0;

                                            //Getting current task rows
                                            loParentRows = odsData2.Tables[0].Select("TASK_ID = " + liTaskId.ToString()).ToList();
                                            decimal.TryParse(loParentRows[0]["BUDGETED_DURATION"].ToString(), out dSummaryDuration);
                                            liSummaryDuration = (int)dSummaryDuration;

                                            if (loParentRows[0]["REMAINING_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(loParentRows[0]["REMAINING_DURATION"].ToString()))
                                            {
                                                decimal.TryParse(loParentRows[0]["REMAINING_DURATION"].ToString(), out dRemainingDurationActual);
                                            }

                                            //Checking for currently in progress tasks
                                            if (loParentRows[0]["ACT_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(loParentRows[0]["ACT_START_DATE"].ToString()))
                                            {
                                                DateTime.TryParse(loParentRows[0]["ACT_START_DATE"].ToString(), out ldtESD);
                                            }

                                            //Getting progress %
                                            if (loParentRows[0]["PERCENT_COMPLETED"] != DBNull.Value && !string.IsNullOrWhiteSpace(loParentRows[0]["PERCENT_COMPLETED"].ToString()))
                                            {
                                                decimal.TryParse(loParentRows[0]["PERCENT_COMPLETED"].ToString(), out dPercentCompleted);
                                            }

                                            //Getting task calendar data
                                            if (loParentRows[0]["TASK_CALENDAR_ID"] != DBNull.Value && !string.IsNullOrWhiteSpace(loParentRows[0]["TASK_CALENDAR_ID"].ToString()))
                                            {
                                                int.TryParse(loParentRows[0]["TASK_CALENDAR_ID"].ToString(), out taskCalendarId);

                                                if (taskCalendarId > 0)
                                                {
                                                    oProjectCalendar = oCalendarList.ProjectCalendarList.Where(x => x.CalendarId == taskCalendarId).FirstOrDefault();
                                                }
                                            }

                                            // The date returned here from the predecessors'
                                            // results is the latest start the predecessors allow.
                                            // For started tasks it moves into
                                            // ldtMinLateStartChild, and the actual start takes its
                                            // place as the early start.
                                            ldtMaxEarlyFinishParents = GetMaxEarlyFinishParents(liTaskId, liSummaryDuration, oProjectCalendar, ref odsData2);
                                            // A started task resumes at the later of the
                                            // predecessor date and the reschedule date and then
                                            // runs its remaining duration. For example, with a
                                            // predecessor date of the 10th and a reschedule date
                                            // of the 12th it resumes on the 12th; with a
                                            // predecessor date of the 15th it resumes on the 15th.
                                            if (ldtESD != DateTime.MinValue && ldtESD <= ldtMaxEarlyFinishParents)
                                            {
                                                ldtMinLateStartChild = ldtMaxEarlyFinishParents;
                                                ldtMaxEarlyFinishParents = ldtESD;

                                                if (ldtMinLateStartChild < oRequest.UncompletedTaskDate)
                                                {
                                                    ldtEFD = GetScheduleDate(oProjectCalendar, oRequest.UncompletedTaskDate, dRemainingDurationActual, false, false, false);
                                                    ldtTargetDate = oRequest.UncompletedTaskDate;
                                                }
                                                else
                                                {
                                                    ldtEFD = GetScheduleDate(oProjectCalendar, ldtMinLateStartChild, dRemainingDurationActual, false, false, false);
                                                    ldtTargetDate = ldtMinLateStartChild;
                                                }

                                                // The target here is either the reschedule date
                                                // itself or a later predecessor date. The sign flip
                                                // therefore applies only in the second case, which
                                                // makes the variance negative.
                                                if (dPercentCompleted != 100 && oRequest.UncompletedTaskDate > ldtESD)
                                                {
                                                    if (dPercentCompleted > 0 || oRequest.RescheduleZeroTasks) //Tasks in progress
                                                    {
                                                        dRDVarianceInDays2 = (dBudgetedDuration - dRemainingDurationActual);
                                                        ldtTaskCalendarDate = ldtTargetDate;
                                                        dRDVarianceInDays2 = GetDurationFromStartFinishDates(oProjectCalendar, ldtTaskCalendarDate < oRequest.UncompletedTaskDate ? ldtTaskCalendarDate : oRequest.UncompletedTaskDate, ldtTaskCalendarDate > oRequest.UncompletedTaskDate ? ldtTaskCalendarDate : oRequest.UncompletedTaskDate);
                                                        if (oRequest.UncompletedTaskDate < ldtTaskCalendarDate)
                                                        {
                                                            dRDVarianceInDays2 = 0 - dRDVarianceInDays2;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (ldtESD != DateTime.MinValue)  //Progress flag not null
                                            {
                                                ldtMinLateStartChild = ldtMaxEarlyFinishParents;
                                                ldtMaxEarlyFinishParents = ldtESD;

                                                if (ldtMinLateStartChild < oRequest.UncompletedTaskDate)
                                                {
                                                    ldtEFD = GetScheduleDate(oProjectCalendar, oRequest.UncompletedTaskDate, dRemainingDurationActual, false, false, false);
                                                    ldtTargetDate = oRequest.UncompletedTaskDate;
                                                }
                                                else
                                                {
                                                    ldtEFD = GetScheduleDate(oProjectCalendar, ldtMinLateStartChild, dRemainingDurationActual, false, false, false);
                                                    ldtTargetDate = ldtMinLateStartChild;
                                                }

                                                if (dPercentCompleted != 100 && oRequest.UncompletedTaskDate > ldtESD)
                                                {
                                                    if (dPercentCompleted > 0 || oRequest.RescheduleZeroTasks) //Task in progress
                                                    {
                                                        dRDVarianceInDays2 = (dBudgetedDuration - dRemainingDurationActual);
                                                        ldtTaskCalendarDate = ldtTargetDate;
                                                        dRDVarianceInDays2 = GetDurationFromStartFinishDates(oProjectCalendar, ldtTaskCalendarDate < oRequest.UncompletedTaskDate ? ldtTaskCalendarDate : oRequest.UncompletedTaskDate, ldtTaskCalendarDate > oRequest.UncompletedTaskDate ? ldtTaskCalendarDate : oRequest.UncompletedTaskDate);
                                                        if (oRequest.UncompletedTaskDate < ldtTaskCalendarDate)
                                                        {
                                                            dRDVarianceInDays2 = 0 - dRDVarianceInDays2;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (ldtMaxEarlyFinishParents < oRequest.UncompletedTaskDate) //Progress flag is null
                                            {
                                                if (dPercentCompleted > 0 || oRequest.RescheduleZeroTasks) //Task in progress
                                                {
                                                    ldtMaxEarlyFinishParents = oRequest.UncompletedTaskDate;

                                                    //Adding task to process the constraint date
                                                    if (CheckConstraintViolated(liTaskId, ldtMaxEarlyFinishParents, ref odsData2, oProjectCalendar, oRequest.UncompletedTaskDate) == true)
                                                    {
                                                        DataRow oRow = odtManageConstraints.NewRow();
                                                        oRow["TASK_ID"] = liTaskId;
                                                        oRow["CONSTRAINT_TYPE"] = 4;
                                                        oRow["CONSTRAINT_DATE"] = oRequest.UncompletedTaskDate;
                                                        odtManageConstraints.Rows.Add(oRow);
                                                        //To be processed in the later process phase
                                                    }

                                                    dRDVarianceInDays2 = 0;
                                                    if (dPercentCompleted != 100 && dPercentCompleted > 0)
                                                    {
                                                        dRDVarianceInDays = (dBudgetedDuration - dRDVarianceInDays);
                                                        ldtTaskCalendarDate = GetScheduleDate(oProjectCalendar, ldtESD, dRDVarianceInDays, false, false, false);
                                                        dRDVarianceInDays2 = GetDurationFromStartFinishDates(oProjectCalendar, ldtTaskCalendarDate < oRequest.UncompletedTaskDate ? ldtTaskCalendarDate : oRequest.UncompletedTaskDate, ldtTaskCalendarDate > oRequest.UncompletedTaskDate ? ldtTaskCalendarDate : oRequest.UncompletedTaskDate);
                                                        if (oRequest.UncompletedTaskDate < ldtTaskCalendarDate)
                                                        {
                                                            dRDVarianceInDays2 = 0 - dRDVarianceInDays2;
                                                        }
                                                    }
                                                }

                                                // A task with progress between 0 and 100 finishes
                                                // its remaining duration counted from the reschedule
                                                // date. Any other task runs its full budgeted
                                                // duration from the chosen start.
                                                if (dPercentCompleted > 0 && dPercentCompleted < 100)
                                                {
                                                    if (dPercentCompleted > 0 || oRequest.RescheduleZeroTasks) //Task in progress
                                                    {
                                                        ldtEFD = GetScheduleDate(oProjectCalendar, oRequest.UncompletedTaskDate, dRemainingDurationActual, false, false, false);
                                                    }
                                                    else
                                                    {
                                                        ldtEFD = GetScheduleDate(oProjectCalendar, ldtMaxEarlyFinishParents, dSummaryDuration, false, false, false);
                                                    }
                                                }
                                                else
                                                {
                                                    ldtEFD = GetScheduleDate(oProjectCalendar, ldtMaxEarlyFinishParents, dSummaryDuration, false, false, false);
                                                }
                                            }
                                            else
                                            {
                                                ldtEFD = GetScheduleDate(oProjectCalendar, ldtMaxEarlyFinishParents, dSummaryDuration, false, false, false);
                                            }

                                            //Assigning data for current parent task
                                            odrRow["EARLY_START_DATE"] = ldtMaxEarlyFinishParents;
                                            odrRow["EARLY_FINISH_DATE"] = ldtEFD;
                                            odrRow["RESCHEDULED_DURATION"] = dRDVarianceInDays2;
                                            odrRow["PROCESS_CODE"] = lsCurDateTime;

                                            if (ldtTargetDate != DateTime.MinValue)
                                            {
                                                odrRow["RESUME_DATE"] = ldtTargetDate;
                                                odrRow["RESCHEDULE_START_DATE"] = ldtTargetDate;
                                                odrRow["RESCHEDULE_PERCENT_COMPLETE"] = dPercentCompleted;
                                            }

                                            // Copies the same results to every row of this task,
                                            // as in the forward pass, so that any of its rows
                                            // reads as processed.
                                            loUpdatableRows1 = odsData2.Tables[0].Select("TASK_ID = '" + liTaskId.ToString() + "'");
                                            foreach (DataRow odrRow1 in loUpdatableRows1)
                                            {
                                                odrRow1["EARLY_START_DATE"] = ldtMaxEarlyFinishParents;
                                                odrRow1["EARLY_FINISH_DATE"] = ldtEFD;
                                                odrRow1["RESCHEDULED_DURATION"] = dRDVarianceInDays2;
                                                odrRow1["PROCESS_CODE"] = lsCurDateTime;

                                                if (ldtTargetDate != DateTime.MinValue)
                                                {
                                                    odrRow1["RESUME_DATE"] = ldtTargetDate;
                                                    odrRow1["RESCHEDULE_START_DATE"] = ldtTargetDate;
                                                    odrRow1["RESCHEDULE_PERCENT_COMPLETE"] = dPercentCompleted;
                                                }
                                            }

                                            // As in the forward pass, a positive constraint type
                                            // sends the task through ManageConstraintsEarlyDates
                                            // after its dates are stored.
                                            int.TryParse(odrRow["CONSTRAINT_TYPE"].ToString(), out liTaskDeadlineFlag);
                                            if (liTaskDeadlineFlag > 0)
                                            {
                                                liSummaryTask = -1;
                                                liSummaryTask = (int)ManageConstraintsEarlyDates(liTaskId, ref odsData2, lsCurDateTime, oProjectCalendar, oRequest.UncompletedTaskDate);
                                            }

                                            // A scheduled task that is itself a predecessor is
                                            // appended, which lets its successors be reached later
                                            // in this loop.
                                            loRows = odsData2.Tables[0].Select("PRE_TASK_ID = " + liTaskId.ToString()).ToList();
                                            if (loRows != null && loRows.Count > 0)
                                            {
                                                loPendingTaskRows.Add(odrRow);
                                                liCount = loPendingTaskRows.Count;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Summary tasks receive no dates or marker here, but are
                                        // queued when they have successors so that the walk
                                        // continues past them.
                                        loRows = odsData2.Tables[0].Select("PRE_TASK_ID = " + liTaskId.ToString()).ToList();
                                        if (loRows != null && loRows.Count > 0)
                                        {
                                            loPendingTaskRows.Add(odrRow);
                                            liCount = loPendingTaskRows.Count;
                                        }
                                    }
                                }
                            }

                            // Each step advances the position by one queued row. For example, a
                            // log entry at position 2000 with 3500 rows queued reads 2000/3500,
                            // and the second number can grow between entries.
                            ++liTaskProcessIndex;

                            if (liTaskProcessIndex > 0 && liTaskProcessIndex % 1000 == 0)
                            {
                                oLogRequest.OperationMessage = "Schdeduled tasks " + liTaskProcessIndex.ToString() + "/" + liCount.ToString();
                                oLogResponse = UpdateBulkOperationSS(oLogRequest);
                                oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;
                            }
                        }
                        //Back Word Pass

                        //Updating the database
                        oLogRequest.OperationMessage = "Saving tasks";
                        oLogResponse = UpdateBulkOperationSS(oLogRequest);
                        oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;

                        // Only rows with a marker and an early start are saved. ToTable is called
                        // with distinct set to false, so a task with several predecessor rows
                        // contributes several identical rows.
                        odvData = new DataView(odsData2.Tables[0]);
                        odvData.RowFilter = "PROCESS_CODE IS NOT NULL AND PROCESS_CODE <> '' AND EARLY_START_DATE IS NOT NULL";
                        odtWBSDetails = odvData.ToTable("WBS_DETAILS", false, "TASK_ID", "WBS_ID", "EARLY_START_DATE", "EARLY_FINISH_DATE", "RESCHEDULED_DURATION", "RESUME_DATE", "RESCHEDULE_START_DATE", "RESCHEDULE_PERCENT_COMPLETE");

                        oLogRequest.OperationMessage = "Rolling up dates and updating summary duration";
                        oLogResponse = UpdateBulkOperationSS(oLogRequest);
                        oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;

                        // Constraint rows are saved before the task dates. A failure in either
                        // save returns FAILED without a log message, and the finally block
                        // unlocks.
                        if (UpdateTaskConstraint(oRequest, odtManageConstraints) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            return screenReturnCode;
                        }

                        if (UpdateRescheduleTasks(oRequest, odtWBSDetails) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            return screenReturnCode;
                        }

                        liCount = 0;

                        //Updating BD for summary task
                        liSummaryTask = -1;
                        // If the block below is skipped, the value tested afterwards is the result
                        // of GetAllWBSLevels itself.
                        liSummaryTask = (int)GetAllWBSLevels(oRequest, ref odsWBSLevels);
                        if (odsWBSLevels != null && odsWBSLevels.Tables != null && odsWBSLevels.Tables[0] != null && odsWBSLevels.Tables[0].Rows != null)
                        {
                            // For every level row that has both forecast dates, the budgeted
                            // duration is recomputed as the duration between them on the row's
                            // calendar, and the row is marked. Rows missing either date keep a
                            // DBNull duration and no marker.
                            odsWBSLevels.Tables[0].Columns.Add("BUDGETED_DURATION", typeof(decimal));
                            odsWBSLevels.Tables[0].Columns.Add("PROCESS_CODE", typeof(string));
                            foreach (DataRow odrRow in odsWBSLevels.Tables[0].Rows)
                            {
                                ldtForecastStartDate = DateTime.MinValue;
                                ldtForecastFinishDate = DateTime.MinValue;
                                oProjectCalendar = oTaskCalDetails;
                                taskCalendarId = -1;

                                if (odrRow["FORECAST_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(odrRow["FORECAST_START_DATE"].ToString()))
                                {
                                    DateTime.TryParse(odrRow["FORECAST_START_DATE"].ToString(), out ldtForecastStartDate);
                                }

                                if (odrRow["FORECAST_FINISH_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(odrRow["FORECAST_FINISH_DATE"].ToString()))
                                {
                                    DateTime.TryParse(odrRow["FORECAST_FINISH_DATE"].ToString(), out ldtForecastFinishDate);
                                }

                                if (odrRow["TASK_CALENDAR_ID"] != DBNull.Value && !string.IsNullOrWhiteSpace(odrRow["TASK_CALENDAR_ID"].ToString()))
                                {
                                    int.TryParse(odrRow["TASK_CALENDAR_ID"].ToString(), out taskCalendarId);

                                    if (taskCalendarId > 0)
                                    {
                                        oProjectCalendar = oCalendarList.ProjectCalendarList.Where(x => x.CalendarId == taskCalendarId).FirstOrDefault();
                                    }
                                }

                                if (ldtForecastStartDate != DateTime.MinValue && ldtForecastFinishDate != DateTime.MinValue)
                                {
                                    dBD = GetDurationFromStartFinishDates(oProjectCalendar, ldtForecastStartDate, ldtForecastFinishDate);
                                    // The duration is written as a string. The DataTable converts
                                    // it back when it is stored in the decimal column.
                                    odrRow["BUDGETED_DURATION"] = dBD.ToString();
                                    odrRow["PROCESS_CODE"] = lsCurDateTime;
                                }

                            }

                            liSummaryTask = -1;
                            // The success test below now reflects UpdateSummaryDuration rather
                            // than GetAllWBSLevels.
                            liSummaryTask = (int)UpdateSummaryDuration(oRequest, odsWBSLevels.Tables[0]);
                        }

                        if (liSummaryTask != (int)CEnumerator.ReturnCode.SUCCESS)
                        {
                            oLogRequest.OperationMessage = "Failed to update early date";
                            oLogResponse = UpdateBulkOperationSS(oLogRequest);
                            oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;
                            return screenReturnCode;
                        }

                        oLogRequest.OperationMessage = "Fetching late dates";
                        oLogResponse = UpdateBulkOperationSS(oLogRequest);
                        oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;

                        //Process Late Dates & Check Constraints
                        oRequest.BulkOperationLogId = oLogRequest.BulkOperationId;
                        // From here on, the method's result is whatever UpdateLateDates returns.
                        screenReturnCode = UpdateLateDates(oRequest);

                        oLogRequest.OperationMessage = "Checking in WBS.";
                        oLogResponse = UpdateBulkOperationSS(oLogRequest);
                        oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;
                        // Explicit unlock on the main path. lbWBSLocked is not cleared, so the
                        // finally block sends the same unlock request again. An unlock failure
                        // here returns the result of UpdateLateDates without logging the success
                        // message.
                        oWBSDetails = new WBS();
                        oWBSDetails.wbsHeader = new WBSHeader();
                        oWBSDetails.wbsHeader.WBS_ID = oRequest.WBSId;
                        oWBSDetails.wbsHeader.IS_LOCKED = 0;
                        oWBSDetails.PROCESS_ID = 1;
                        if (LockUnlockWBS(oWBSDetails, 1) == CEnumerator.ReturnCode.FAILED)
                        {
                            return screenReturnCode;
                        }

                        if (screenReturnCode == CEnumerator.ReturnCode.SUCCESS)
                        {
                            // The reschedule date appears in the message in dd-MM-yyyy HH:mm form.
                            oLogRequest.OperationMessage = "Success. Rescheduled uncompleted tasks to start from " + oRequest.UncompletedTaskDate.ToString("dd-MM-yyyy HH:mm") + ".";
                            oLogResponse = UpdateBulkOperationSS(oLogRequest);
                            oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;
                        }
                    }
                }
                else
                {
                    // No task rows were returned, so no dates change. The run is still logged as a
                    // success and recorded by LogOperation below.
                    oLogRequest.OperationMessage = "Success. No tasks enabled for Scheduling.";
                    oLogResponse = UpdateBulkOperationSS(oLogRequest);
                    oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;
                    screenReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }

                // Recording the operation is the last step. If it fails, the result changes from
                // SUCCESS to ERROR, even though the task dates were already saved.
                if (screenReturnCode == CEnumerator.ReturnCode.SUCCESS)
                {
                    if (LogOperation(CEnumerator.LogOperations.UNCOMPLETEDTASKSRESCHEDULED, CEnumerator.Objects.WBS, oRequest.WBSId, 0, "Uncompleted tasks rescheduled.") != CEnumerator.ReturnCode.SUCCESS)
                    {
                        screenReturnCode = CEnumerator.ReturnCode.ERROR;
                    }
                }
            }
            catch (Exception oExp)
            {
                // The exception text goes both to moBaton.Messages, through message 1 of this
                // module, and to the bulk-operation log.
                liMsgArgs = new List<string>();
                liMsgArgs.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1, liMsgArgs));

                oLogRequest.OperationMessage = "Exception: " + oExp.Message;
                oLogResponse = UpdateBulkOperationSS(oLogRequest);
                oLogRequest.BulkOperationId = oLogResponse.BulkOperationId;
            }
            finally
            {
                // The unlock runs only when this run took the lock. Its return value is ignored.
                WBS oWBSDetails1 = new WBS();
                oWBSDetails1.wbsHeader = new WBSHeader();
                oWBSDetails1.wbsHeader.WBS_ID = oRequest.WBSId;
                oWBSDetails1.wbsHeader.IS_LOCKED = 0;
                oWBSDetails1.PROCESS_ID = 1;
                if (lbWBSLocked)
                {
                    LockUnlockWBS(oWBSDetails1, 1);
                }
                // Closes the diagnostic opened by START and drops local references. This happens
                // on every exit from the try block.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostic = null;
                liMsgArgs = null;
            }

            // Reached after a caught exception or after the main path completes. Early returns
            // inside the try block leave before this line but still run the finally block.
            return screenReturnCode;
        }
        #endregion
        #endregion
    }
}
