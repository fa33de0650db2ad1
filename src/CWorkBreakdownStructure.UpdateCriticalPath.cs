/*
 * Recomputes a WBS schedule while the WBS is locked. It first recalculates RESUME_DATE on
 * reschedule rows, then runs a forward pass over the dependency rows from GetParentTasks to set
 * early start and finish, saves those dates, derives summary durations from forecast dates, and
 * finally calls UpdateLateDates. Progress goes through UpdateBulkOperationSS: each call's returned
 * BulkOperationId is copied back into one shared request, so later messages carry that id. The
 * forward pass shares one DataTable, where a task can sit in several rows with different
 * PRE_TASK_ID values and a non-empty PROCESS_CODE marks it as scheduled. llstWBSDetails works as a
 * growing queue of scheduled rows whose successors are visited in turn, and calendar lookups fall
 * back to the project calendar unless a row has a positive TASK_CALENDAR_ID.
 */
using System;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.WorkBreakdownStructure;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Works out early start and finish for every task of oRequest.WBSId in dependency order,
        /// saves them with summary durations, then computes late dates. The WBS is locked for the
        /// run and the finally block unlocks it once this run has taken the lock, including on
        /// exceptions. Returns Failed unless the late-date step runs, and OperationLogError if that
        /// step succeeds but the operation log write fails.
        /// </summary>
        public CEnumerator.ReturnCode UpdateCriticalPath(RescheduleTaskDetails oRequest)
        {
            // Only the late-date call or the operation-log check below ever change this value.
            // Every early return, the no-task branch and a missing parent data set therefore
            // report Failed.
            CEnumerator.ReturnCode lReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics lclsDiagnostics = new CDiagnostics(ref moBaton);
            DataSet loWBSDetailsDataSet = new DataSet();
            List<string> llstFilterFields = null;
            List<string> llstMessage = null;
            string lsWBSDetailsSQL = string.Empty;
            int liCalendarId = -1;
            int liReturnCode = -1;
            DataSet loWBSParentDetailsDataSet = new DataSet();
            DateTime ldtProjectDate = DateTime.MinValue;
            DateTime ldtStartDate = DateTime.MinValue;
            DateTime ldtScheduleDate = DateTime.MinValue;
            decimal ldBudgetedDuration = 0;
            int liTaskId = 0;
            List<DataRow> llstWBSDetails = null;
            int llstWBSDetailsCount = 0;
            int liTempRowCount = 0;
            decimal ldDuration;
            decimal ldtempBudgetedDuration = 0;
            DataRow[] largrwWBSDetailEarlyDateRow = null;
            DataRow[] arrSummaryDurationDetails = null;
            WBSBulkOperationLogRequest oWBSBulkOperationLogRequest = new WBSBulkOperationLogRequest();
            WBSBulkOperationLogResponse oWBSBulkOperationLogResponse = new WBSBulkOperationLogResponse();
            DataTable loWBSDetailsDataTable = new DataTable();
            DataView loWBSDetailsDataView = new DataView();

            DateTime ldtActStartDate = DateTime.MinValue;
            DateTime ldtActEndDate = DateTime.MinValue;
            List<DataRow> llstRedundantRows = null;
            int liTaskIdOld = 0;
            int liConstraintType = 0;
            int liIsSummary = 0;

            DataSet loWBS = new DataSet();
            DateTime ldtPlannedStartDate = DateTime.MinValue;
            DateTime ldtPlannedFinishDate = DateTime.MinValue;
            DateTime ldtResumeDate = DateTime.MinValue;
            decimal ldRemainingDuration = 0;
            // Per-run stamp written into PROCESS_CODE of every row scheduled in this run. The
            // scheduling loops only test whether PROCESS_CODE is empty, so any non-empty value
            // works as the marker. Rows left over from other runs stay out because the column is
            // added fresh each time.
            string lsDateTimeString = DateTime.Now.ToString("yyMMddHHmmssfff");
            // Read index into llstWBSDetails for the forward pass. The while loop stops when this
            // index reaches llstWBSDetailsCount, and that count grows whenever a scheduled row
            // turns out to have successors.
            int liRollUpDatesSucceeded = 0;
            DataSet loRescheduleTaskDetailsDataSet = new DataSet();

            int liTaskCalendarId = -1;
            ProjectCalendars calendars = new ProjectCalendars();
            CalendarWeekDetails oCalenderDetail = new CalendarWeekDetails();
            CalendarWeekDetails oDefaultCalenderDetail = new CalendarWeekDetails();
            // The same value goes both into PROCESS_ID and as the second argument of every
            // LockUnlockWBS call in this method, including the lock, the explicit unlock and the
            // unlock in finally.
            int processId = 1;
            // Set only after LockUnlockWBS reports success. The finally block reads it, so a
            // validation failure or a failed lock returns without sending any unlock request.
            bool lbWBSLocked = false;

            try
            {
                // Paired with the Finish call in finally, so the diagnosis brackets every exit
                // path, including early returns and exceptions.
                lclsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                //Start operation
                oWBSBulkOperationLogRequest.WBSId = oRequest.WBSId;
                // OperationId and Status stay fixed for every log call in this run.
                // BulkOperationId starts at -1 and is replaced by the id from the first response,
                // so later messages carry the id that was returned.
                oWBSBulkOperationLogRequest.OperationId = 13;
                oWBSBulkOperationLogRequest.Status = 1;
                oWBSBulkOperationLogRequest.BulkOperationId = -1;

                oWBSBulkOperationLogRequest.OperationMessage = "Validating data for scheduling";
                oWBSBulkOperationLogResponse = UpdateBulkOperationSS(oWBSBulkOperationLogRequest);
                oWBSBulkOperationLogRequest.BulkOperationId = oWBSBulkOperationLogResponse.BulkOperationId;

                // Validation runs before the lock is taken, so a rejected request logs its message
                // and returns Failed without touching the lock state.
                if (ValidateUpdateCriticalPath(oRequest) == CEnumerator.ReturnCode.Failed)
                {
                    oWBSBulkOperationLogRequest.OperationMessage = "Validation failed.";
                    oWBSBulkOperationLogResponse = UpdateBulkOperationSS(oWBSBulkOperationLogRequest);
                    oWBSBulkOperationLogRequest.BulkOperationId = oWBSBulkOperationLogResponse.BulkOperationId;
                    return lReturnCode;
                }

                //Lock the WBS
                WBS oWBSRequest = new WBS();
                oWBSRequest.wbsHeader = new WBSHeader();
                oWBSRequest.wbsHeader.WBS_ID = oRequest.WBSId;
                oWBSRequest.wbsHeader.IS_LOCKED = 1;
                oWBSRequest.PROCESS_ID = processId;

                // A failed lock is not released in finally.
                if (LockUnlockWBS(oWBSRequest, processId) == CEnumerator.ReturnCode.Failed)
                {
                    oWBSBulkOperationLogRequest.OperationMessage = "Failed to lock WBS.";
                    oWBSBulkOperationLogResponse = UpdateBulkOperationSS(oWBSBulkOperationLogRequest);
                    oWBSBulkOperationLogRequest.BulkOperationId = oWBSBulkOperationLogResponse.BulkOperationId;
                    return lReturnCode;
                }

                // From here on any exit, including an exception, reaches the unlock in finally.
                lbWBSLocked = true;

                // Calendars are loaded once. Every calendar switch below filters this list with
                // FirstOrDefault, which yields null when no CalendarId matches, and that result is
                // passed on as it is.
                calendars = GetCalendars();

                //Validated. Get work details based on filter
                CDBManager lclsDBManager = new CDBManager(ref moBaton);

                llstFilterFields = new List<string>();
                llstFilterFields.Add(oRequest.WBSId.ToString());

                // Reads the WBS-level CALENDAR_ID and START_DATE through the BizLogic SQL
                // template, with the WBS id as the filter value. Only the first row is used.
                lsWBSDetailsSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1, llstFilterFields), "CALENDAR_ID,START_DATE");

                loWBSDetailsDataSet = lclsDBManager.GetData(lsWBSDetailsSQL);

                if (loWBSDetailsDataSet != null && loWBSDetailsDataSet.Tables.Count > 0 && loWBSDetailsDataSet.Tables[0].Rows.Count > 0)
                {
                    // If no row comes back, liCalendarId stays -1 and ldtProjectDate stays
                    // MinValue. If a row exists but a value fails to parse, TryParse sets the
                    // calendar id to 0 or the date to MinValue.
                    int.TryParse(loWBSDetailsDataSet.Tables[0].Rows[0]["CALENDAR_ID"].ToString(), out liCalendarId);
                    DateTime.TryParse(loWBSDetailsDataSet.Tables[0].Rows[0]["START_DATE"].ToString(), out ldtProjectDate);
                }

                int projectCalendarId = liCalendarId;

                oCalenderDetail = calendars.ProjectCalendarList.Where(x => x.CalendarId == projectCalendarId).FirstOrDefault();

                // Both variables start out as the same project-calendar entry.
                // oDefaultCalenderDetail is never reassigned afterwards, so each task can put
                // oCalenderDetail back to it after another task's override.
                oDefaultCalenderDetail = calendars.ProjectCalendarList.Where(x => x.CalendarId == projectCalendarId).FirstOrDefault();

                oWBSBulkOperationLogRequest.OperationMessage = "Processing data for scheduling";
                oWBSBulkOperationLogResponse = UpdateBulkOperationSS(oWBSBulkOperationLogRequest);
                oWBSBulkOperationLogRequest.BulkOperationId = oWBSBulkOperationLogResponse.BulkOperationId;

                // The return codes of this call, the save and GetParentTasks below are each
                // overwritten without being checked. Only the data sets they fill drive the rest
                // of the run.
                liReturnCode = (int)GetRescheduleTaskDetails(oRequest, ref loRescheduleTaskDetailsDataSet);

                if (loRescheduleTaskDetailsDataSet != null && loRescheduleTaskDetailsDataSet.Tables != null 
                    && loRescheduleTaskDetailsDataSet.Tables.Count > 0 && loRescheduleTaskDetailsDataSet.Tables[0] != null 
                    && loRescheduleTaskDetailsDataSet.Tables[0].Rows != null)
                {
                    // Recomputes RESUME_DATE in memory for each reschedule row. The edited table
                    // is saved further down by UpdateRescheduleTaskDetails.
                    foreach (DataRow loRow in loRescheduleTaskDetailsDataSet.Tables[0].Rows)
                    {
                        DateTime ldActualStartDate = DateTime.MinValue;
                        DateTime ldRescheduleStartDate = DateTime.MinValue;
                        DateTime ldResumeDate = DateTime.MinValue;
                        decimal ldBudgetedDuartion = 0;
                        decimal ldPercentCompleted = 0;
                        decimal ldReschedulePercentComplete = 0;
                        decimal ldRemDur = 0;

                        // int.Parse throws on a missing or non-numeric TASK_ID. The exception ends
                        // the whole run in the catch block, and the WBS is still unlocked in
                        // finally.
                        int liTempTaskId = int.Parse(loRow["TASK_ID"].ToString());

                        if (loRow["ACT_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(loRow["ACT_START_DATE"].ToString()))
                        {
                            DateTime.TryParse(loRow["ACT_START_DATE"].ToString(), out ldActualStartDate);
                        }

                        if (loRow["RESCHEDULE_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(loRow["RESCHEDULE_START_DATE"].ToString()))
                        {
                            DateTime.TryParse(loRow["RESCHEDULE_START_DATE"].ToString(), out ldRescheduleStartDate);
                        }

                        if (loRow["RESUME_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(loRow["RESUME_DATE"].ToString()))
                        {
                            DateTime.TryParse(loRow["RESUME_DATE"].ToString(), out ldResumeDate);
                        }

                        if (loRow["BUDGETED_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(loRow["BUDGETED_DURATION"].ToString()))
                        {
                            decimal.TryParse(loRow["BUDGETED_DURATION"].ToString(), out ldBudgetedDuartion);
                        }

                        if (loRow["PERCENT_COMPLETED"] != DBNull.Value && !string.IsNullOrWhiteSpace(loRow["PERCENT_COMPLETED"].ToString()))
                        {
                            decimal.TryParse(loRow["PERCENT_COMPLETED"].ToString(), out ldPercentCompleted);
                        }

                        if (loRow["RESCHEDULE_PERCENT_COMPLETE"] != DBNull.Value && !string.IsNullOrWhiteSpace(loRow["RESCHEDULE_PERCENT_COMPLETE"].ToString()))
                        {
                            decimal.TryParse(loRow["RESCHEDULE_PERCENT_COMPLETE"].ToString(), out ldReschedulePercentComplete);
                        }

                        // With an actual start but no reschedule start, the duration is budget
                        // times percent completed. For example, a budget of 10 at 40 percent gives
                        // 10 × 0.40 = 4, and RESUME_DATE becomes GetScheduleDate(calendar, actual
                        // start, 4). Rows with no actual start are left unchanged.
                        if (ldRescheduleStartDate == DateTime.MinValue && ldActualStartDate != DateTime.MinValue)
                        {
                            ldRemDur = ldBudgetedDuartion * (ldPercentCompleted / 100);
                            ldResumeDate = GetScheduleDate(oCalenderDetail, ldActualStartDate, ldRemDur);
                            loRow["RESUME_DATE"] = ldResumeDate;
                        }
                        else if (ldRescheduleStartDate != DateTime.MinValue && ldActualStartDate != DateTime.MinValue)
                        {
                            // When both dates exist, only the extra progress since the reschedule
                            // counts. For example, a budget of 20 at 60 percent against a
                            // reschedule value of 25 gives 20 × 0.35 = 7, counted from the
                            // reschedule start. A reschedule value above the current percent
                            // clears RESUME_DATE, and equal values leave it as read.
                            if (ldReschedulePercentComplete < ldPercentCompleted)
                            {
                                ldRemDur = ldBudgetedDuartion * ((ldPercentCompleted - ldReschedulePercentComplete) / 100);
                                ldResumeDate = GetScheduleDate(oCalenderDetail, ldRescheduleStartDate, ldRemDur);
                                loRow["RESUME_DATE"] = ldResumeDate;
                            }
                            else if (ldPercentCompleted < ldReschedulePercentComplete)
                            {
                                loRow["RESUME_DATE"] = DBNull.Value;
                            }
                        }


                    }
                }

                // Writes the edited RESUME_DATE values back through UpdateRescheduleTaskDetails
                // before GetParentTasks reads the task rows used by the forward pass.
                liReturnCode = (int)UpdateRescheduleTaskDetails(oRequest, loRescheduleTaskDetailsDataSet.Tables[0]);

                liReturnCode = (int)GetParentTasks(oRequest, ref loWBSParentDetailsDataSet);

                //go through tables 
                if (loWBSParentDetailsDataSet != null && loWBSParentDetailsDataSet.Tables != null && loWBSParentDetailsDataSet.Tables[0] != null && loWBSParentDetailsDataSet.Tables[0].Rows != null)
                {
                    //Add another column for early dates
                    loWBSParentDetailsDataSet.Tables[0].Columns.Add("EARLY_START_DATE", typeof(DateTime));
                    // These columns exist only in memory. An empty PROCESS_CODE is what the loops
                    // below treat as "not yet scheduled in this run".
                    loWBSParentDetailsDataSet.Tables[0].Columns.Add("EARLY_FINISH_DATE", typeof(DateTime));
                    //Just a validation to check transaction occurred on WBS
                    loWBSParentDetailsDataSet.Tables[0].Columns.Add("PROCESS_CODE", typeof(string));
                    loWBSParentDetailsDataSet.Tables[0].Columns.Add("OPERATION_ID", typeof(int));
                    //1st level children, upon which we would start processing
                    llstWBSDetails = loWBSParentDetailsDataSet.Tables[0].Select("PRE_TASK_ID IS NULL").ToList();

                    // The count is cached and refreshed by hand each time a row is appended to
                    // llstWBSDetails, because the while loop below compares against this variable,
                    // not against the list.
                    llstWBSDetailsCount = llstWBSDetails.Count;

                    // First pass over root rows (no PRE_TASK_ID). Each gets early dates either
                    // from its actual dates or from its forecast start, or the project start if
                    // there is none, plus its budget.
                    for (int i = 0; i < llstWBSDetailsCount; i++)
                    {
                        //Reset to base calendar if it is overridden
                        liTaskCalendarId = -1;
                        oCalenderDetail = oDefaultCalenderDetail;
                        int.TryParse(llstWBSDetails[i]["TASK_ID"].ToString(), out liTaskId);

                        // TryParse only runs when a column holds a value, so these resets keep one
                        // row's dates and durations from carrying over into the next row.
                        ldtActStartDate = ldtActEndDate = ldtResumeDate = DateTime.MinValue;
                        ldRemainingDuration = 0;
                        ldBudgetedDuration = 0;

                        if (llstWBSDetails[i]["ACT_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(llstWBSDetails[i]["ACT_START_DATE"].ToString()))
                        {
                            DateTime.TryParse(llstWBSDetails[i]["ACT_START_DATE"].ToString(), out ldtActStartDate);
                        }

                        if (llstWBSDetails[i]["ACT_FINISH_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(llstWBSDetails[i]["ACT_FINISH_DATE"].ToString()))
                        {
                            DateTime.TryParse(llstWBSDetails[i]["ACT_FINISH_DATE"].ToString(), out ldtActEndDate);
                        }

                        if (llstWBSDetails[i]["RESUME_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(llstWBSDetails[i]["RESUME_DATE"].ToString()))
                        {
                            DateTime.TryParse(llstWBSDetails[i]["RESUME_DATE"].ToString(), out ldtResumeDate);
                        }

                        if (llstWBSDetails[i]["REMAINING_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(llstWBSDetails[i]["REMAINING_DURATION"].ToString()))
                        {
                            decimal.TryParse(llstWBSDetails[i]["REMAINING_DURATION"].ToString(), out ldRemainingDuration);
                        }

                        if (llstWBSDetails[i]["BUDGETED_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(llstWBSDetails[i]["BUDGETED_DURATION"].ToString()))
                        {
                            decimal.TryParse(llstWBSDetails[i]["BUDGETED_DURATION"].ToString(), out ldBudgetedDuration);
                        }

                        if (llstWBSDetails[i]["TASK_CALENDAR_ID"] != DBNull.Value && !string.IsNullOrWhiteSpace(llstWBSDetails[i]["TASK_CALENDAR_ID"].ToString()))
                        {
                            int.TryParse(llstWBSDetails[i]["TASK_CALENDAR_ID"].ToString(), out liTaskCalendarId);

                            // Only a positive TASK_CALENDAR_ID switches calendars. Zero, a
                            // negative value or a value that does not parse keeps the project
                            // calendar.
                            if (liTaskCalendarId > 0)
                            {
                                oCalenderDetail = calendars.ProjectCalendarList.Where(x => x.CalendarId == liTaskCalendarId).FirstOrDefault();
                            }
                        }

                        // A task that has started but not finished gets an end date. With a resume
                        // date, the end is the resume date plus the remaining duration. Without
                        // one, the end is the actual start plus the full budget. A task with an
                        // actual finish keeps that finish unchanged.
                        if (ldtActStartDate != DateTime.MinValue && ldtActEndDate == DateTime.MinValue && ldtResumeDate != DateTime.MinValue)
                        {
                            ldtActEndDate = GetScheduleDate(oCalenderDetail, ldtResumeDate, ldRemainingDuration);
                        }
                        else if (ldtActEndDate == DateTime.MinValue && ldtActStartDate != DateTime.MinValue)
                        {
                            ldtActEndDate = GetScheduleDate(oCalenderDetail, ldtActStartDate, ldBudgetedDuration);
                        }
                        // Still MinValue here means the task has not started, so it is scheduled
                        // from its plan rather than from actuals.
                        if (ldtActEndDate == DateTime.MinValue)
                        {
                            ldtPlannedStartDate = ldtPlannedFinishDate = DateTime.MinValue;

                            //If forecast start is blank, use the project start date
                            if (llstWBSDetails[i]["FORECAST_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(llstWBSDetails[i]["FORECAST_START_DATE"].ToString()))
                            {
                                DateTime.TryParse(llstWBSDetails[i]["FORECAST_START_DATE"].ToString(), out ldtPlannedStartDate);
                            }

                            else
                            {
                                // Keeps the project start's calendar day but fixes the time at
                                // 08:00. When the project date was never read, that day is
                                // DateTime.MinValue's day.
                                ldtPlannedStartDate = new DateTime(ldtProjectDate.Year, ldtProjectDate.Month, ldtProjectDate.Day, 8, 0, 0);
                            }

                            if (llstWBSDetails[i]["BUDGETED_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(llstWBSDetails[i]["BUDGETED_DURATION"].ToString()))
                            {
                                decimal.TryParse(llstWBSDetails[i]["BUDGETED_DURATION"].ToString(), out ldBudgetedDuration);
                            }

                            ldtPlannedFinishDate = GetScheduleDate(oCalenderDetail, ldtPlannedStartDate, ldBudgetedDuration);
                            llstWBSDetails[i]["EARLY_START_DATE"] = ldtPlannedStartDate;
                            llstWBSDetails[i]["EARLY_FINISH_DATE"] = ldtPlannedFinishDate;
                            //Process Code would help identify successful transaction
                            llstWBSDetails[i]["PROCESS_CODE"] = lsDateTimeString;

                            int.TryParse(llstWBSDetails[i]["CONSTRAINT_TYPE"].ToString(), out liConstraintType);

                            // Constraint types above 1 hand the task to
                            // ManageConstraintsEarlyDates. That call receives the whole data set
                            // by ref, the run stamp and the current calendar. Its result only
                            // overwrites liReturnCode and is not checked.
                            if (liConstraintType > 1)
                            {
                                liReturnCode = (int)CEnumerator.ReturnCode.Failed;
                                liReturnCode = (int)ManageConstraintsEarlyDates(liTaskId, ref loWBSParentDetailsDataSet, lsDateTimeString, oCalenderDetail);
                            }
                        }
                        else
                        {
                            // A task that has started takes its actual start and its actual or
                            // derived end as its early dates.
                            llstWBSDetails[i]["EARLY_START_DATE"] = ldtActStartDate;
                            llstWBSDetails[i]["EARLY_FINISH_DATE"] = ldtActEndDate;
                            llstWBSDetails[i]["PROCESS_CODE"] = lsDateTimeString;

                            // The same task can appear in other rows with different PRE_TASK_ID
                            // values. Stamping all of them means any later Select by TASK_ID sees
                            // it as scheduled.
                            foreach (DataRow dr in loWBSParentDetailsDataSet.Tables[0].Select("TASK_ID = '" + liTaskId.ToString() + "'"))
                            {
                                dr["EARLY_START_DATE"] = ldtActStartDate;
                                dr["EARLY_FINISH_DATE"] = ldtActEndDate;
                                dr["PROCESS_CODE"] = lsDateTimeString;
                            }
                        }
                    }

                    //Better be sure completed parent don't get scheduled then add in existing dependencies
                    llstRedundantRows = loWBSParentDetailsDataSet.Tables[0].Select("ACT_START_DATE IS NOT NULL AND ACT_FINISH_DATE IS NOT NULL").ToList();

                    for (int i = 0; i < llstRedundantRows.Count; i++)
                    {
                        // Rows already stamped in the root pass are skipped, so a finished root is
                        // not processed twice.
                        if (llstRedundantRows[i]["PROCESS_CODE"] == null || string.IsNullOrWhiteSpace(llstRedundantRows[i]["PROCESS_CODE"].ToString()))
                        {
                            //Reset to base calendar if it is overridden
                            liTaskCalendarId = -1;
                            oCalenderDetail = oDefaultCalenderDetail;
                            int.TryParse(llstRedundantRows[i]["TASK_ID"].ToString(), out liTaskIdOld);

                            ldtActStartDate = ldtActEndDate = ldtResumeDate = DateTime.MinValue;
                            ldRemainingDuration = 0;

                            if (llstRedundantRows[i]["ACT_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(llstRedundantRows[i]["ACT_START_DATE"].ToString()))
                            {
                                DateTime.TryParse(llstRedundantRows[i]["ACT_START_DATE"].ToString(), out ldtActStartDate);
                            }

                            if (llstRedundantRows[i]["ACT_FINISH_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(llstRedundantRows[i]["ACT_FINISH_DATE"].ToString()))
                            {
                                DateTime.TryParse(llstRedundantRows[i]["ACT_FINISH_DATE"].ToString(), out ldtActEndDate);
                            }

                            if (llstRedundantRows[i]["BUDGETED_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(llstRedundantRows[i]["BUDGETED_DURATION"].ToString()))
                            {
                                decimal.TryParse(llstRedundantRows[i]["BUDGETED_DURATION"].ToString(), out ldBudgetedDuration);
                            }

                            if (llstRedundantRows[i]["RESUME_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(llstRedundantRows[i]["RESUME_DATE"].ToString()))
                            {
                                DateTime.TryParse(llstRedundantRows[i]["RESUME_DATE"].ToString(), out ldtResumeDate);
                            }

                            if (llstRedundantRows[i]["REMAINING_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(llstRedundantRows[i]["REMAINING_DURATION"].ToString()))
                            {
                                decimal.TryParse(llstRedundantRows[i]["REMAINING_DURATION"].ToString(), out ldRemainingDuration);
                            }

                            if (llstRedundantRows[i]["TASK_CALENDAR_ID"] != DBNull.Value && !string.IsNullOrWhiteSpace(llstRedundantRows[i]["TASK_CALENDAR_ID"].ToString()))
                            {
                                int.TryParse(llstRedundantRows[i]["TASK_CALENDAR_ID"].ToString(), out liTaskCalendarId);

                                if (liTaskCalendarId > 0)
                                {
                                    oCalenderDetail = calendars.ProjectCalendarList.Where(x => x.CalendarId == liTaskCalendarId).FirstOrDefault();
                                }
                            }

                            // The Select requires ACT_FINISH_DATE, so these fallbacks only apply
                            // when that value did not parse and TryParse left MinValue.
                            if (ldtActEndDate == DateTime.MinValue && ldtResumeDate != DateTime.MinValue)
                            {
                                ldtActEndDate = GetScheduleDate(oCalenderDetail, ldtResumeDate, ldRemainingDuration);
                            }
                            else if (ldtActEndDate == DateTime.MinValue)
                            {
                                ldtActEndDate = GetScheduleDate(oCalenderDetail, ldtActStartDate, ldBudgetedDuration);
                            }

                            llstRedundantRows[i]["EARLY_START_DATE"] = ldtActStartDate;
                            llstRedundantRows[i]["EARLY_FINISH_DATE"] = ldtActEndDate;
                            llstRedundantRows[i]["PROCESS_CODE"] = lsDateTimeString;

                            foreach (DataRow dr in loWBSParentDetailsDataSet.Tables[0].Select("TASK_ID = '" + liTaskIdOld.ToString() + "'"))
                            {
                                dr["EARLY_START_DATE"] = ldtActStartDate;
                                dr["EARLY_FINISH_DATE"] = ldtActEndDate;
                                dr["PROCESS_CODE"] = lsDateTimeString;
                            }

                            arrSummaryDurationDetails = loWBSParentDetailsDataSet.Tables[0].Select("PRE_TASK_ID = " + liTaskIdOld.ToString());

                            if (arrSummaryDurationDetails != null && arrSummaryDurationDetails.Length > 0)
                            {
                                // Appending extends the queue that the while loop walks. Its
                                // successors are then visited when the index reaches this row.
                                llstWBSDetails.Add(llstRedundantRows[i]);
                                llstWBSDetailsCount = llstWBSDetails.Count;
                            }
                        }
                    } //End of for loop

                    oWBSBulkOperationLogRequest.OperationMessage = "Scheduled all parent tasks";
                    oWBSBulkOperationLogResponse = UpdateBulkOperationSS(oWBSBulkOperationLogRequest);
                    oWBSBulkOperationLogRequest.BulkOperationId = oWBSBulkOperationLogResponse.BulkOperationId;

                    if (loWBSParentDetailsDataSet != null && loWBSParentDetailsDataSet.Tables != null && loWBSParentDetailsDataSet.Tables[0] != null && loWBSParentDetailsDataSet.Tables[0].Rows != null)
                    {
                        // If there are no roots and no finished rows with successors, the else
                        // branch logs its message, and the method still returns Failed.
                        if (llstWBSDetails != null && llstWBSDetails.Count > 0)
                        {
                            //For as many levels as exist we would go through to process those children
                            while (liRollUpDatesSucceeded < llstWBSDetailsCount)
                            {
                                //Go through the "pre_task_id" to see if this row, current row is a predecessor to any other row
                                foreach (DataRow dataTableRow in loWBSParentDetailsDataSet.Tables[0].Select("PRE_TASK_ID = " + llstWBSDetails[liRollUpDatesSucceeded]["TASK_ID"].ToString()))
                                {
                                    // A task already stamped in this run is not rescheduled when
                                    // it is reached from another predecessor.
                                    if (dataTableRow["PROCESS_CODE"] == null || string.IsNullOrWhiteSpace(dataTableRow["PROCESS_CODE"].ToString()))
                                    {
                                        int.TryParse(dataTableRow["TASK_ID"].ToString(), out liTaskId);
                                        int.TryParse(dataTableRow["IS_SUMMARY"].ToString(), out liIsSummary);

                                        //Only non-summary tasks are scheduled, summaries are rolled up later
                                        if (liIsSummary == 0)
                                        {
                                            if (IsAllParentsProcessed(liTaskId, ref loWBSParentDetailsDataSet))
                                            {
                                                //Reset the calendar
                                                liTaskCalendarId = -1;
                                                oCalenderDetail = oDefaultCalenderDetail;
                                                ldtStartDate = ldtScheduleDate = ldtResumeDate = ldtActStartDate = DateTime.MinValue;
                                                liTempRowCount = 0;
                                                ldRemainingDuration = 0;

                                                largrwWBSDetailEarlyDateRow = loWBSParentDetailsDataSet.Tables[0].Select("TASK_ID = " + liTaskId.ToString());

                                                decimal.TryParse(largrwWBSDetailEarlyDateRow[0]["BUDGETED_DURATION"].ToString(), out ldtempBudgetedDuration);
                                                // The budget is truncated to an int for
                                                // GetMaxEarlyFinishParents, so 2.5 becomes 2. The
                                                // scheduling calls below still use the full decimal
                                                // value.
                                                liTempRowCount = (int)ldtempBudgetedDuration;

                                                if (largrwWBSDetailEarlyDateRow[0]["ACT_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(largrwWBSDetailEarlyDateRow[0]["ACT_START_DATE"].ToString()))
                                                {
                                                    DateTime.TryParse(largrwWBSDetailEarlyDateRow[0]["ACT_START_DATE"].ToString(), out ldtActStartDate);
                                                }

                                                if (largrwWBSDetailEarlyDateRow[0]["REMAINING_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(largrwWBSDetailEarlyDateRow[0]["REMAINING_DURATION"].ToString()))
                                                {
                                                    decimal.TryParse(largrwWBSDetailEarlyDateRow[0]["REMAINING_DURATION"].ToString(), out ldRemainingDuration);
                                                }

                                                if (largrwWBSDetailEarlyDateRow[0]["TASK_CALENDAR_ID"] != DBNull.Value && !string.IsNullOrWhiteSpace(largrwWBSDetailEarlyDateRow[0]["TASK_CALENDAR_ID"].ToString()))
                                                {
                                                    int.TryParse(largrwWBSDetailEarlyDateRow[0]["TASK_CALENDAR_ID"].ToString(), out liTaskCalendarId);

                                                    if (liTaskCalendarId > 0)
                                                    {
                                                        oCalenderDetail = calendars.ProjectCalendarList.Where(x => x.CalendarId == liTaskCalendarId).FirstOrDefault();
                                                    }
                                                }

                                                //Select early dates from "predecessors" using "pre_task_id" of the "task_id"
                                                ldtStartDate = GetMaxEarlyFinishParents(liTaskId, liTempRowCount, oCalenderDetail, ref loWBSParentDetailsDataSet);

                                                // The first clause holds when the actual start is on
                                                // or after the predecessor-based start; the finish
                                                // is then the actual start plus the full budget. The
                                                // second half of the OR needs ldtActStartDate to be
                                                // no earlier than ldtStartDate, and with no actual
                                                // start that only holds when ldtStartDate is
                                                // MinValue too.
                                                if ((ldtActStartDate != DateTime.MinValue && ldtActStartDate >= ldtStartDate) || (ldtActStartDate >= ldtStartDate && GetDurationFromStartFinishDates(oCalenderDetail, (ldtStartDate < ldtActStartDate ? ldtStartDate : ldtActStartDate), (ldtActStartDate >= ldtStartDate ? ldtStartDate : ldtActStartDate)) >= 0))
                                                {
                                                    //Actual date exists and is in the right order, use actual start
                                                    ldtScheduleDate = GetScheduleDate(oCalenderDetail, ldtActStartDate, ldtempBudgetedDuration);
                                                    ldtStartDate = ldtActStartDate;
                                                }
                                                else if (ldtActStartDate != DateTime.MinValue && ldtActStartDate <= ldtStartDate)
                                                {
                                                    //Schedule with rem dur
                                                    ldtScheduleDate = GetScheduleDate(oCalenderDetail, ldtStartDate, ldRemainingDuration);
                                                    ldtStartDate = ldtActStartDate;
                                                }
                                                else //If actual date does not exist at all
                                                {
                                                    // A not-started task cannot begin before the project
                                                    // start. Here ldtProjectDate is used as read,
                                                    // without the 08:00 time applied to root rows.
                                                    if (ldtStartDate < ldtProjectDate && ldtActStartDate == DateTime.MinValue) //Then cannot schedule less than project start date
                                                    {
                                                        ldtStartDate = ldtProjectDate;
                                                    }

                                                    ldtScheduleDate = GetScheduleDate(oCalenderDetail, ldtStartDate, ldtempBudgetedDuration);
                                                }

                                                dataTableRow["EARLY_START_DATE"] = ldtStartDate;
                                                dataTableRow["EARLY_FINISH_DATE"] = ldtScheduleDate;
                                                //Process Code would help identify successful transaction
                                                dataTableRow["PROCESS_CODE"] = lsDateTimeString;

                                                // Copies the dates and the stamp to every row of
                                                // this task, as in the root pass, so checks made
                                                // through other predecessor rows see it as done.
                                                foreach (DataRow dr in loWBSParentDetailsDataSet.Tables[0].Select("TASK_ID = '" + liTaskId.ToString() + "'"))
                                                {
                                                    dr["EARLY_START_DATE"] = ldtStartDate;
                                                    dr["EARLY_FINISH_DATE"] = ldtScheduleDate;
                                                    dr["PROCESS_CODE"] = lsDateTimeString;
                                                }

                                                //Constraint Dates
                                                int.TryParse(dataTableRow["CONSTRAINT_TYPE"].ToString(), out liConstraintType);

                                                // Constraints only adjust tasks that have not
                                                // started. A task with an actual start keeps the
                                                // dates computed from actuals.
                                                if (liConstraintType > 1 && ldtActStartDate == DateTime.MinValue)
                                                {
                                                    liReturnCode = (int)CEnumerator.ReturnCode.Failed;
                                                    liReturnCode = (int)ManageConstraintsEarlyDates(liTaskId, ref loWBSParentDetailsDataSet, lsDateTimeString, oCalenderDetail);
                                                }

                                                //Possibility of having its own child, this case a parent
                                                //Select chain of all those having predecessor of current row's task_id if any
                                                arrSummaryDurationDetails = loWBSParentDetailsDataSet.Tables[0].Select("PRE_TASK_ID = " + liTaskId.ToString());

                                                // A scheduled task that is itself a predecessor
                                                // joins the queue, which is how the pass reaches
                                                // deeper levels without recursion.
                                                if (arrSummaryDurationDetails != null && arrSummaryDurationDetails.Length > 0)
                                                {
                                                    llstWBSDetails.Add(dataTableRow); //Assign the Latest row as new parent
                                                    llstWBSDetailsCount = llstWBSDetails.Count;
                                                }
                                            }
                                        }
                                    }
                                }//End of for loop

                                liRollUpDatesSucceeded++;

                                // Logs every 1000 dequeued rows. The total shown is the current
                                // queue length, which can still grow, so a message such as
                                // 2000/3500 may be followed by one with a larger total.
                                if (liRollUpDatesSucceeded > 0 && (liRollUpDatesSucceeded % 1000) == 0) //1000, 2000, 3000 ...
                                {
                                    oWBSBulkOperationLogRequest.OperationMessage = "Schdeduled tasks " + liRollUpDatesSucceeded.ToString() + "/" + llstWBSDetailsCount.ToString();
                                    oWBSBulkOperationLogResponse = UpdateBulkOperationSS(oWBSBulkOperationLogRequest);
                                    oWBSBulkOperationLogRequest.BulkOperationId = oWBSBulkOperationLogResponse.BulkOperationId;
                                }
                            } //End while

                            oWBSBulkOperationLogRequest.OperationMessage = "Saving tasks";
                            oWBSBulkOperationLogResponse = UpdateBulkOperationSS(oWBSBulkOperationLogRequest);
                            oWBSBulkOperationLogRequest.BulkOperationId = oWBSBulkOperationLogResponse.BulkOperationId;

                            //Save parent tasks
                            loWBSDetailsDataView = new DataView(loWBSParentDetailsDataSet.Tables[0]);
                            // Keeps only the rows stamped in this run. Unreached rows and summary
                            // rows reached in the loop have an empty PROCESS_CODE and are not
                            // saved.
                            loWBSDetailsDataView.RowFilter = "PROCESS_CODE IS NOT NULL AND PROCESS_CODE <> ''";

                            //Specific specification of fields to be transferred to table with example data type of field
                            loWBSDetailsDataTable = loWBSDetailsDataView.ToTable("WBS_DETAILS", false, "TASK_ID", "WBS_ID", "EARLY_START_DATE", "EARLY_FINISH_DATE");

                            oWBSBulkOperationLogRequest.OperationMessage = "Rolling up dates and updating summary duration";
                            oWBSBulkOperationLogResponse = UpdateBulkOperationSS(oWBSBulkOperationLogRequest);
                            oWBSBulkOperationLogRequest.BulkOperationId = oWBSBulkOperationLogResponse.BulkOperationId;

                            liReturnCode = (int)CEnumerator.ReturnCode.Failed;
                            // UpdateEarlyDates persists the projected table. Only a Successful
                            // result lets summary durations be computed; any other result skips
                            // straight to the failure message below.
                            liReturnCode = (int)UpdateEarlyDates(oRequest, loWBSDetailsDataTable); //Save early dates
                            llstWBSDetailsCount = 0;

                            //Now for getting duration for summaries
                            if (liReturnCode == (int)CEnumerator.ReturnCode.Successful)
                            {       //Get list of summaries
                                liReturnCode = (int)CEnumerator.ReturnCode.Failed;
                                liReturnCode = (int)GetAllWBSLevels(oRequest, ref loWBS);

                                //Get duration as stratFinish date diff                              
                                if (loWBS != null && loWBS.Tables != null && loWBS.Tables[0] != null && loWBS.Tables[0].Rows != null)
                                {
                                    loWBS.Tables[0].Columns.Add("BUDGETED_DURATION", typeof(decimal));
                                    //Just a validation to check transaction occurred on WBS
                                    loWBS.Tables[0].Columns.Add("PROCESS_CODE", typeof(string));

                                    // Only rows with both forecast start and finish get a
                                    // BUDGETED_DURATION, computed with
                                    // GetDurationFromStartFinishDates on the row's own calendar or
                                    // the project calendar. Other rows keep a null duration and an
                                    // empty PROCESS_CODE.
                                    foreach (DataRow loSummary in loWBS.Tables[0].Rows)
                                    {
                                        ldtPlannedStartDate = ldtPlannedFinishDate = DateTime.MinValue;
                                        liTaskCalendarId = -1;

                                        //Reset the calendar for default
                                        oCalenderDetail = oDefaultCalenderDetail;

                                        if (loSummary["FORECAST_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(loSummary["FORECAST_START_DATE"].ToString()))
                                        {
                                            DateTime.TryParse(loSummary["FORECAST_START_DATE"].ToString(), out ldtPlannedStartDate);
                                        }

                                        if (loSummary["FORECAST_FINISH_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(loSummary["FORECAST_FINISH_DATE"].ToString()))
                                        {
                                            DateTime.TryParse(loSummary["FORECAST_FINISH_DATE"].ToString(), out ldtPlannedFinishDate);
                                        }

                                        if (loSummary["TASK_CALENDAR_ID"] != DBNull.Value && !string.IsNullOrWhiteSpace(loSummary["TASK_CALENDAR_ID"].ToString()))
                                        {
                                            int.TryParse(loSummary["TASK_CALENDAR_ID"].ToString(), out liTaskCalendarId);

                                            if (liTaskCalendarId > 0)
                                            {
                                                oCalenderDetail = calendars.ProjectCalendarList.Where(x => x.CalendarId == liTaskCalendarId).FirstOrDefault();
                                            }

                                        }

                                        if (ldtPlannedStartDate != DateTime.MinValue && ldtPlannedFinishDate != DateTime.MinValue)
                                        {
                                            ldDuration = GetDurationFromStartFinishDates(oCalenderDetail, ldtPlannedStartDate, ldtPlannedFinishDate);

                                            // The decimal is written as a string. DataTable
                                            // converts it back to the decimal type of the column
                                            // that was just added.
                                            loSummary["BUDGETED_DURATION"] = ldDuration.ToString();
                                            loSummary["PROCESS_CODE"] = lsDateTimeString;
                                        }
                                    } //End summaries count operation

                                    liReturnCode = (int)CEnumerator.ReturnCode.Failed;
                                    // The result of UpdateSummaryDuration decides the branch
                                    // below: failure logs an error, success goes on to late dates.
                                    liReturnCode = (int)UpdateSummaryDuration(oRequest, loWBS.Tables[0]); //Save summary dur                                    
                                }
                            }

                            // On this path lReturnCode is still Failed. The lock is released by
                            // the finally block.
                            if (liReturnCode != (int)CEnumerator.ReturnCode.Successful)
                            {
                                oWBSBulkOperationLogRequest.OperationMessage = "Failed to update early date";
                                oWBSBulkOperationLogResponse = UpdateBulkOperationSS(oWBSBulkOperationLogRequest);
                                oWBSBulkOperationLogRequest.BulkOperationId = oWBSBulkOperationLogResponse.BulkOperationId;
                            }
                            else
                            {
                                #region Late Dates and Critical Path

                                //After all early dates have been saved
                                oWBSBulkOperationLogRequest.OperationMessage = "Fetching late dates";
                                oWBSBulkOperationLogResponse = UpdateBulkOperationSS(oWBSBulkOperationLogRequest);
                                oWBSBulkOperationLogRequest.BulkOperationId = oWBSBulkOperationLogResponse.BulkOperationId;

                                // Passes the shared bulk log id to UpdateLateDates through the
                                // request object.
                                oRequest.BulkOperationLogId = oWBSBulkOperationLogRequest.BulkOperationId;

                                // The only place where the scheduling work itself sets the
                                // method's result.
                                lReturnCode = UpdateLateDates(oRequest);

                                oWBSBulkOperationLogRequest.OperationMessage = "Checking in WBS.";
                                oWBSBulkOperationLogResponse = UpdateBulkOperationSS(oWBSBulkOperationLogRequest);
                                oWBSBulkOperationLogRequest.BulkOperationId = oWBSBulkOperationLogResponse.BulkOperationId;

                                // Explicit unlock before the final log messages. lbWBSLocked is
                                // not cleared, so the finally block sends the same unlock request
                                // again.
                                oWBSRequest = new WBS();
                                oWBSRequest.wbsHeader = new WBSHeader();
                                oWBSRequest.wbsHeader.WBS_ID = oRequest.WBSId;
                                oWBSRequest.wbsHeader.IS_LOCKED = 0;
                                oWBSRequest.PROCESS_ID = processId;

                                if (LockUnlockWBS(oWBSRequest, processId) == CEnumerator.ReturnCode.Failed)
                                {
                                    // If unlocking fails, the late-date result is returned at
                                    // once. This skips the Success message and LogOperation, but
                                    // finally still runs and tries to unlock again.
                                    return lReturnCode;
                                }

                                // The Success message is logged only when UpdateLateDates
                                // succeeded. A failed late-date step gets no closing message from
                                // this method.
                                if (lReturnCode == CEnumerator.ReturnCode.Successful)
                                {
                                    oWBSBulkOperationLogRequest.OperationMessage = "Success.";
                                    oWBSBulkOperationLogResponse = UpdateBulkOperationSS(oWBSBulkOperationLogRequest);
                                    oWBSBulkOperationLogRequest.BulkOperationId = oWBSBulkOperationLogResponse.BulkOperationId;
                                }

                                #endregion
                            }
                        }
                    }
                    else //When no task has ET enabled
                    {
                        // Despite the message text, lReturnCode is still Failed when this branch
                        // runs.
                        oWBSBulkOperationLogRequest.OperationMessage = "Success. No tasks enabled for Scheduling.";
                        oWBSBulkOperationLogResponse = UpdateBulkOperationSS(oWBSBulkOperationLogRequest);
                        oWBSBulkOperationLogRequest.BulkOperationId = oWBSBulkOperationLogResponse.BulkOperationId;
                    }
                }

                if (lReturnCode == CEnumerator.ReturnCode.Successful)
                {
                    // Log Operation - WBS updated
                    if (LogOperation(CEnumerator.LogOperations.UpdateWBS, CEnumerator.Objects.WBS_HEADER, oRequest.WBSId, 0, "Early late dates and critical path updated.", -1, 0, -1) != CEnumerator.ReturnCode.Successful)
                    {
                        lReturnCode = CEnumerator.ReturnCode.OperationLogError;
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception message goes both to the baton's messages and to the bulk log.
                // lReturnCode is not reset, so an exception raised after UpdateLateDates returned
                // Successful still yields Successful.
                llstMessage = new List<string>();
                llstMessage.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, llstMessage, 1));

                oWBSBulkOperationLogRequest.OperationMessage = "Exception: " + ex.Message;
                oWBSBulkOperationLogResponse = UpdateBulkOperationSS(oWBSBulkOperationLogRequest);
                oWBSBulkOperationLogRequest.BulkOperationId = oWBSBulkOperationLogResponse.BulkOperationId;
            }
            finally
            {
                // This runs on every exit path, and unlocks only when this run took the lock.
                WBS oWBSRequest = new WBS();

                // The unlock request is rebuilt here because the try block's oWBSRequest is not in
                // scope. It is sent only when lbWBSLocked is set.
                oWBSRequest.wbsHeader = new WBSHeader();
                oWBSRequest.wbsHeader.WBS_ID = oRequest.WBSId;
                oWBSRequest.wbsHeader.IS_LOCKED = 0;
                oWBSRequest.PROCESS_ID = processId;

                if (lbWBSLocked)
                {
                    LockUnlockWBS(oWBSRequest, processId);
                }

                // Closes the diagnosis opened at the start, on every path, including early returns
                // from inside the try block.
                lclsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                lclsDiagnostics = null;
                llstMessage = null;
            }

            return lReturnCode;
        }
        
    }
}
