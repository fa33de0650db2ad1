/*
 * Computes backward-pass late start and late finish dates for the tasks of one work breakdown
 * structure, saves them, and then derives each task's total float and a priority by comparing
 * early and late dates. UpdateLateDates loads a link table of task rows with successor ids. It
 * seeds a work list with rows that have no successor and with tasks that have actual dates, then
 * walks from each handled task to the rows that name it as successor, stamping every scheduled row
 * with a run-specific PROCESS_CODE. Progress goes to a bulk-operation log whose id is carried
 * forward from each response. UpdateRemainingDuration and GetUnCompletedTaskForReschedule each run
 * one templated SQL statement for the same WBS. All three methods bracket their work with
 * diagnostics calls, record exceptions in moBaton.Messages and return SQLFailure unless their
 * final step succeeds.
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
        /// <summary>
        /// Returns Successful only when the late-date save and the total-float update that follows
        /// it both report success; if no row ends up in the work list, if either save fails, or if
        /// any exception occurs, the result stays SQLFailure. All scheduling happens in memory on
        /// the table from GetParentTasks: rows are edited in place and written back in two bulk
        /// calls near the end.
        /// </summary>
        public CEnumerator.ReturnCode UpdateLateDates(RescheduleTaskDetails oRequest)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SQLFailure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oMessageList = null;

            DataSet oLinksDs = new DataSet();
            List<string> oVariableList = null;
            string sSQL = string.Empty;
            int iLinkCalendarId = -1;
            DataSet oConstraintTaskIdsDs = new DataSet();
            DateTime tProjectDeadline = DateTime.MinValue;
            decimal dDurationInMinutes = 0;
            // Run marker built from the current time down to the millisecond, 15 digits. Every row
            // this run schedules gets it in PROCESS_CODE. A non-empty PROCESS_CODE is what later
            // marks a row as done and selects it for saving.
            string sTaskCode = DateTime.Now.ToString("yyMMddHHmmssfff");
            int iIteration = 0;
            int IRowCount = 0;
            List<DataRow> lDataRowList = null;
            int iTaskId = 0;
            int i = 0;
            int iDurationInDays = 0;
            int iConstraintType = 0;
            DataRow[] oChildDataRow = null;
            DataRow[] oChildDataRow2 = null;
            WBSBulkOperationLogRequest oBulkOperationLogRequest = new WBSBulkOperationLogRequest();
            WBSBulkOperationLogResponse oBulkOperationLogResponse = new WBSBulkOperationLogResponse();
            DataTable oLateDatesDataTables = new DataTable();
            
            DateTime tLateFinishDate = DateTime.MinValue;
            DateTime tLateStartDate = DateTime.MinValue;

            CEnumerator.ReturnCode eDataManagerReturnCode;
            DateTime tTaskFinishDate = DateTime.MinValue;
            DateTime tTaskStartDate = DateTime.MinValue;
            DataSet oAllWBSTasksDataset = new DataSet();
            DateTime tTaskEarlyStartDate = DateTime.MinValue;
            DateTime tTaskEarlyFinishDate = DateTime.MinValue;
            DateTime tTaskLateStartDate = DateTime.MinValue;
            DateTime tTaskLateFinishDate = DateTime.MinValue;
            DateTime tTaskActFinishDate = DateTime.MinValue;
            // -1 means no float was computed. Rows that still hold -1 after both comparisons are
            // left without PRIORITY, TOTAL_FLOAT and PROCESS_CODE.
            decimal dFloatMinutes = -1;
            decimal dTimespanDecimal = -1;
            int iProjectCalendarId = 0;
            ProjectCalendars oProjectCalendars = new ProjectCalendars();
            CalendarWeekDetails oCalendarWeek = new CalendarWeekDetails();
            CalendarWeekDetails oDefaultCalendarWeek = new CalendarWeekDetails();
            int iTaskCalendarId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginCall);

                // To track process in Sync Bulk operation page.
                oBulkOperationLogRequest.WBSId = oRequest.WBSId;
                oBulkOperationLogRequest.Status = (int)CEnumerator.OperationResult.InProgress;
                // The id from the request is only the starting value. After every
                // UpdateBulkOperationSS call it is replaced by the id in the response, so later
                // messages keep updating the same log entry.
                oBulkOperationLogRequest.BulkOperationId = oRequest.BulkOperationLogId;

                // Calendars are loaded once. Every later calendar choice is a lookup in
                // ProjectCalendarList by CalendarId, and FirstOrDefault yields null when no
                // calendar matches.
                oProjectCalendars = GetCalendars();
                //Fetches the project's calendar Id.
                CDBManager oDB = new CDBManager(ref moBaton);
                oVariableList = new List<string>();
                oVariableList.Add(oRequest.WBSId.ToString());
                // Reuses the project-deadline query but keeps only CALENDAR_ID. If no row comes
                // back, iLinkCalendarId stays -1, the project calendar lookups below find nothing,
                // and both calendar variables are null.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicSQLs.GetProjectDeadlineDate, oVariableList), "CALENDAR_ID");
                oConstraintTaskIdsDs = oDB.GetData(sSQL);
                if (oConstraintTaskIdsDs != null && oConstraintTaskIdsDs.Tables.Count > 0 && oConstraintTaskIdsDs.Tables[0].Rows.Count > 0)
                    int.TryParse(oConstraintTaskIdsDs.Tables[0].Rows[0]["CALENDAR_ID"].ToString(), out iLinkCalendarId);
                iProjectCalendarId = iLinkCalendarId;
                oCalendarWeek = oProjectCalendars.ProjectCalendarList.Where(x => x.CalendarId == iProjectCalendarId).FirstOrDefault();
                // oDefaultCalendarWeek is what each row resets oCalendarWeek to before its own
                // TASK_CALENDAR_ID can override it (only when that id is positive). This stops one
                // task's calendar from carrying into the next.
                oDefaultCalendarWeek = oProjectCalendars.ProjectCalendarList.Where(x => x.CalendarId == iProjectCalendarId).FirstOrDefault();

                // Preparing of tasks and updating progress in Sync Bulk Operation page.
                oBulkOperationLogRequest.OperationMessage = "Preparing tasks for Late Dates schedule";
                oBulkOperationLogResponse = UpdateBulkOperationSS(oBulkOperationLogRequest);
                oBulkOperationLogRequest.BulkOperationId = oBulkOperationLogResponse.BulkOperationId;

                // Fills oLinksDs with the link rows. SUCC_TASK_ID holds the successor on each row,
                // and a task can sit on several rows, which is why date changes below are copied
                // to all rows that share a TASK_ID.
                GetParentTasks(oRequest, ref oLinksDs, true);

                if (oLinksDs != null && oLinksDs.Tables != null && oLinksDs.Tables[0] != null && oLinksDs.Tables[0].Rows != null)
                {
                    // The deadline is the latest FORECAST_FINISH_DATE among rows whose IS_INACTIVE
                    // is 0 or null. If no such row has a date, Compute returns DBNull, whose
                    // string is empty, so TryParse fails and tProjectDeadline becomes
                    // DateTime.MinValue.
                    DateTime.TryParse(oLinksDs.Tables[0].Compute("MAX(FORECAST_FINISH_DATE)", "IS_INACTIVE = 0 OR IS_INACTIVE IS NULL").ToString(), out tProjectDeadline);

                    // The new column starts as DBNull on every row, so every row counts as
                    // unprocessed at the start of the run.
                    oLinksDs.Tables[0].Columns.Add("PROCESS_CODE", typeof(System.String));
                    // The initial work list is the rows with no successor. The same list later
                    // serves as a queue that grows while it is being read.
                    lDataRowList = oLinksDs.Tables[0].Select("SUCC_TASK_ID IS NULL").ToList();

                    IRowCount = lDataRowList.Count;

                    for (iIteration = 0; iIteration < IRowCount; iIteration++)
                    {
                        // Per-row state is reset here so a previous row's calendar, duration or
                        // dates cannot leak into this one. A TASK_ID that fails to parse leaves
                        // iTaskId at 0.
                        iTaskCalendarId = -1;
                        oCalendarWeek = oDefaultCalendarWeek;
                        dDurationInMinutes = 0;
                        int.TryParse(lDataRowList[iIteration]["TASK_ID"].ToString(), out iTaskId);

                        tTaskStartDate = tTaskFinishDate = DateTime.MinValue;
                        if (lDataRowList[iIteration]["ACT_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(lDataRowList[iIteration]["ACT_START_DATE"].ToString()))
                        {
                            DateTime.TryParse(lDataRowList[iIteration]["ACT_START_DATE"].ToString(), out tTaskStartDate);
                        }
                        if (lDataRowList[iIteration]["ACT_FINISH_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(lDataRowList[iIteration]["ACT_FINISH_DATE"].ToString()))
                        {
                            DateTime.TryParse(lDataRowList[iIteration]["ACT_FINISH_DATE"].ToString(), out tTaskFinishDate);
                        }
                        if (lDataRowList[iIteration]["BUDGETED_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(lDataRowList[iIteration]["BUDGETED_DURATION"].ToString()))
                        {
                            decimal.TryParse(lDataRowList[iIteration]["BUDGETED_DURATION"].ToString(), out dDurationInMinutes);
                        }
                        if (lDataRowList[iIteration]["TASK_CALENDAR_ID"] != DBNull.Value && !string.IsNullOrWhiteSpace(lDataRowList[iIteration]["TASK_CALENDAR_ID"].ToString()))
                        {
                            int.TryParse(lDataRowList[iIteration]["TASK_CALENDAR_ID"].ToString(), out iTaskCalendarId);
                            if (iTaskCalendarId > 0)
                                oCalendarWeek = oProjectCalendars.ProjectCalendarList.Where(x => x.CalendarId == iTaskCalendarId).FirstOrDefault();
                        }

                        // A task that has started but not finished gets the project deadline as
                        // its finish, which sends it to the else branch below: its late start
                        // becomes its actual start and its late finish becomes the deadline.
                        if (tTaskFinishDate == DateTime.MinValue && tTaskStartDate != DateTime.MinValue)
                            tTaskFinishDate = tProjectDeadline;

                        // Neither actual date is set. Late finish is the project deadline, and
                        // late start is found by walking the budgeted minutes backward on the
                        // task's calendar; for example, -480 is passed for a 480-minute task.
                        if (tTaskFinishDate == DateTime.MinValue)
                        {
                            int.TryParse(lDataRowList[iIteration]["TASK_ID"].ToString(), out iTaskId);
                            tLateFinishDate = tProjectDeadline;
                            if (lDataRowList[iIteration]["BUDGETED_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(lDataRowList[iIteration]["BUDGETED_DURATION"].ToString()))
                            {
                                decimal.TryParse(lDataRowList[iIteration]["BUDGETED_DURATION"].ToString(), out dDurationInMinutes);
                            }
                            tLateStartDate = GetScheduleDate(oCalendarWeek, tLateFinishDate, 0 - dDurationInMinutes, false, false);
                            lDataRowList[iIteration]["LATE_START_DATE"] = tLateStartDate;
                            lDataRowList[iIteration]["LATE_FINISH_DATE"] = tLateFinishDate;
                            lDataRowList[iIteration]["PROCESS_CODE"] = sTaskCode;
                            int.TryParse(lDataRowList[iIteration]["CONSTRAINT_TYPE"].ToString(), out iConstraintType);
                            // Constraint types numbered above AsSoonAsPossible are handed to
                            // ManageConstraintsLateDates. It receives the whole link set by ref
                            // and the same run marker, so it can adjust and stamp rows itself.
                            if (iConstraintType > (int)CEnumerator.TaskConstraintType.AsSoonAsPossible)
                            {
                                ManageConstraintsLateDates(iTaskId, ref oLinksDs, sTaskCode, oCalendarWeek);
                            }
                        }
                        else
                        {
                            // The task has started or finished, so its actual dates become its
                            // late dates unchanged. The copy loop keeps every row of the task
                            // consistent with this one.
                            lDataRowList[iIteration]["LATE_START_DATE"] = tTaskStartDate;
                            lDataRowList[iIteration]["LATE_FINISH_DATE"] = tTaskFinishDate;
                            lDataRowList[iIteration]["PROCESS_CODE"] = sTaskCode;
                            foreach (System.Data.DataRow dr in oLinksDs.Tables[0].Select("TASK_ID = '" + iTaskId.ToString() + "'"))
                            {
                                dr["LATE_START_DATE"] = tTaskStartDate;
                                dr["LATE_FINISH_DATE"] = tTaskFinishDate;
                                dr["PROCESS_CODE"] = sTaskCode;
                            }
                        }
                    }

                    // Second pass over tasks that have both actual dates but were not stamped by
                    // the first pass. Their actual dates become their late dates, and any of them
                    // with predecessors become extra starting points for the backward walk.
                    var WorkingRows = oLinksDs.Tables[0].Select("ACT_START_DATE IS NOT NULL AND ACT_FINISH_DATE IS NOT NULL").ToList();
                    for (int j = 0; j < WorkingRows.Count; j++)
                    {
                        if (WorkingRows[j]["PROCESS_CODE"] == null || string.IsNullOrWhiteSpace(WorkingRows[j]["PROCESS_CODE"].ToString()))
                        {
                            iTaskCalendarId = -1;
                            oCalendarWeek = oDefaultCalendarWeek;
                            tTaskStartDate = tTaskFinishDate = DateTime.MinValue;
                            int.TryParse(WorkingRows[j]["TASK_ID"].ToString(), out iTaskId);
                            if (WorkingRows[j]["ACT_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(WorkingRows[j]["ACT_START_DATE"].ToString()))
                            {
                                DateTime.TryParse(WorkingRows[j]["ACT_START_DATE"].ToString(), out tTaskStartDate);
                            }
                            if (WorkingRows[j]["ACT_FINISH_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(WorkingRows[j]["ACT_FINISH_DATE"].ToString()))
                            {
                                DateTime.TryParse(WorkingRows[j]["ACT_FINISH_DATE"].ToString(), out tTaskFinishDate);
                            }
                            if (WorkingRows[j]["BUDGETED_DURATION"] != DBNull.Value && !string.IsNullOrWhiteSpace(WorkingRows[j]["BUDGETED_DURATION"].ToString()))
                            {
                                decimal.TryParse(WorkingRows[j]["BUDGETED_DURATION"].ToString(), out dDurationInMinutes);
                            }
                            if (WorkingRows[j]["TASK_CALENDAR_ID"] != DBNull.Value && !string.IsNullOrWhiteSpace(WorkingRows[j]["TASK_CALENDAR_ID"].ToString()))
                            {
                                int.TryParse(WorkingRows[j]["TASK_CALENDAR_ID"].ToString(), out iTaskCalendarId);
                                if (iTaskCalendarId > 0)
                                    oCalendarWeek = oProjectCalendars.ProjectCalendarList.Where(x => x.CalendarId == iTaskCalendarId).FirstOrDefault();
                            }

                            // The filter guarantees ACT_FINISH_DATE is present, so MinValue here
                            // means the value failed to parse. The finish is then rebuilt as the
                            // actual start plus the budgeted minutes on the task's calendar.
                            if (tTaskFinishDate == DateTime.MinValue)
                                tTaskFinishDate = GetScheduleDate(oCalendarWeek, tTaskStartDate, dDurationInMinutes, false, false);

                            WorkingRows[j]["LATE_START_DATE"] = tTaskStartDate;
                            WorkingRows[j]["LATE_FINISH_DATE"] = tTaskFinishDate;
                            WorkingRows[j]["PROCESS_CODE"] = sTaskCode;

                            foreach (System.Data.DataRow dr in oLinksDs.Tables[0].Select("TASK_ID = '" + iTaskId.ToString() + "'"))
                            {
                                dr["LATE_START_DATE"] = tTaskStartDate;
                                dr["LATE_FINISH_DATE"] = tTaskFinishDate;
                                dr["PROCESS_CODE"] = sTaskCode;
                            }

                            // Rows whose SUCC_TASK_ID is this task are its predecessors. A task is
                            // queued only if it has some, because the walk moves only from a task
                            // to the rows that lead into it.
                            oChildDataRow = oLinksDs.Tables[0].Select("SUCC_TASK_ID = " + iTaskId.ToString());
                            if (oChildDataRow != null && oChildDataRow.Length > 0)
                            {
                                lDataRowList.Add(WorkingRows[j]);
                                IRowCount = lDataRowList.Count;
                            }
                        }
                    }
                    oBulkOperationLogRequest.OperationMessage = "Late dates calculated for all leaf tasks";
                    oBulkOperationLogResponse = UpdateBulkOperationSS(oBulkOperationLogRequest);
                    oBulkOperationLogRequest.BulkOperationId = oBulkOperationLogResponse.BulkOperationId;
                    // Backward walk. IRowCount is raised each time a row is appended, so the while
                    // loop also visits rows added during the walk, in the order they were added,
                    // and stops once it reaches the end of the list.
                    if (oLinksDs != null && oLinksDs.Tables != null && oLinksDs.Tables[0] != null && oLinksDs.Tables[0].Rows != null && lDataRowList != null && lDataRowList.Count > 0)
                    {
                        iIteration = 0;
                        while (iIteration < IRowCount)
                        {
                            // Looks at the rows that name the current task as successor. A row is
                            // scheduled only if it is unstamped, not a summary, and
                            // IsAllChildrenProcessed agrees. Otherwise it is skipped for now and
                            // can be reached again from another queued successor.
                            foreach (System.Data.DataRow dr in oLinksDs.Tables[0].Select("SUCC_TASK_ID = " + lDataRowList[iIteration]["TASK_ID"].ToString()))
                            {
                                if (dr["PROCESS_CODE"] == null || string.IsNullOrWhiteSpace(dr["PROCESS_CODE"].ToString()))
                                {
                                    iTaskCalendarId = -1;
                                    oCalendarWeek = oDefaultCalendarWeek;
                                    int.TryParse(dr["TASK_ID"].ToString(), out iTaskId);
                                    tTaskStartDate = tTaskFinishDate = DateTime.MinValue;
                                    // An IS_SUMMARY that is null or non-numeric fails to parse and
                                    // leaves i at 0, so such rows are treated as non-summary.
                                    int.TryParse(dr["IS_SUMMARY"].ToString(), out i);
                                    if (i == 0 && IsAllChildrenProcessed(iTaskId, ref oLinksDs))
                                    {
                                        DataRow[] rows = oLinksDs.Tables[0].Select("TASK_ID = " + iTaskId.ToString());
                                        decimal.TryParse(rows[0]["BUDGETED_DURATION"].ToString(), out dDurationInMinutes);
                                        // GetMinLateFinishChildren receives the budgeted minutes
                                        // truncated to an integer; for example, 450.75 becomes
                                        // 450.
                                        iDurationInDays = (int)dDurationInMinutes;
                                        if (rows[0]["TASK_CALENDAR_ID"] != DBNull.Value && !string.IsNullOrWhiteSpace(rows[0]["TASK_CALENDAR_ID"].ToString()))
                                        {
                                            int.TryParse(rows[0]["TASK_CALENDAR_ID"].ToString(), out iTaskCalendarId);
                                            if (iTaskCalendarId > 0)
                                                oCalendarWeek = oProjectCalendars.ProjectCalendarList.Where(x => x.CalendarId == iTaskCalendarId).FirstOrDefault();
                                        }
                                        // When every successor is already completed, the task is
                                        // bound only by the deadline. Otherwise its late finish
                                        // comes from GetMinLateFinishChildren over its successors.
                                        // In both cases the result is then capped at the deadline.
                                        if (IsAllSuccessorsCompleted(iTaskId, ref oLinksDs))
                                        {
                                            tLateFinishDate = tProjectDeadline;
                                        }
                                        else
                                        {
                                            tLateFinishDate = GetMinLateFinishChildren(iTaskId, iDurationInDays, oCalendarWeek, ref oLinksDs);
                                        }
                                        if (tLateFinishDate > tProjectDeadline)
                                            tLateFinishDate = tProjectDeadline;

                                        if (rows[0]["ACT_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(rows[0]["ACT_START_DATE"].ToString()))
                                        {
                                            DateTime.TryParse(rows[0]["ACT_START_DATE"].ToString(), out tTaskStartDate);
                                        }
                                        // Late start is the late finish moved back by the budgeted
                                        // minutes. A task that has already started keeps its
                                        // actual start instead.
                                        tLateStartDate = GetScheduleDate(oCalendarWeek, tLateFinishDate, 0 - dDurationInMinutes, false, false);
                                        if (tTaskStartDate != DateTime.MinValue)
                                            tLateStartDate = tTaskStartDate;

                                        // The reached row and every other row of the same task get
                                        // the new dates and the marker, so later Select calls see
                                        // one value per task.
                                        dr["LATE_START_DATE"] = tLateStartDate;
                                        dr["LATE_FINISH_DATE"] = tLateFinishDate;
                                        dr["PROCESS_CODE"] = sTaskCode;

                                        foreach (System.Data.DataRow dr1 in oLinksDs.Tables[0].Select("TASK_ID = '" + iTaskId.ToString() + "'"))
                                        {
                                            dr1["LATE_START_DATE"] = tLateStartDate;
                                            dr1["LATE_FINISH_DATE"] = tLateFinishDate;
                                            dr1["PROCESS_CODE"] = sTaskCode;
                                        }

                                        // Same constraint hand-off as in the first pass, called
                                        // after this task's dates and marker are written.
                                        int.TryParse(dr["CONSTRAINT_TYPE"].ToString(), out iConstraintType);
                                        if (iConstraintType > (int)CEnumerator.TaskConstraintType.AsSoonAsPossible)
                                        {
                                            ManageConstraintsLateDates(iTaskId, ref oLinksDs, sTaskCode, oCalendarWeek);
                                        }

                                        // The task is queued only if some row leads into it; a
                                        // task without predecessors ends its branch here.
                                        oChildDataRow2 = oLinksDs.Tables[0].Select("SUCC_TASK_ID = " + iTaskId.ToString());
                                        if (oChildDataRow2 != null && oChildDataRow2.Length > 0)
                                        {
                                            lDataRowList.Add(dr);
                                            IRowCount = lDataRowList.Count;
                                        }
                                    }
                                }
                            }
                            iIteration++;
                            // Progress is reported every 1000 list entries. The total shown is the
                            // current list length, which can still grow, so 3000/4200 may later
                            // read 4000/5100.
                            if (iIteration % 1000 == 0)
                            {
                                oBulkOperationLogRequest.OperationMessage = "Calculating tasks late dates " + iIteration.ToString() + "/" + IRowCount.ToString();
                                oBulkOperationLogResponse = UpdateBulkOperationSS(oBulkOperationLogRequest);
                                oBulkOperationLogRequest.BulkOperationId = oBulkOperationLogResponse.BulkOperationId;
                            }
                        }

                        // Only stamped rows are saved, projected to four columns in a table named
                        // WBS_DETAILS. The false flag keeps duplicates, so a task on several link
                        // rows appears several times.
                        oLateDatesDataTables = new DataView(oLinksDs.Tables[0])
                        {
                            RowFilter = "PROCESS_CODE IS NOT NULL AND PROCESS_CODE <> ''"
                        }.ToTable("WBS_DETAILS", false, "TASK_ID", "WBS_ID", "LATE_START_DATE", "LATE_FINISH_DATE");

                        // Saving tasks and calculating of Float in process in Sync Bulk Operation page.
                        oBulkOperationLogRequest.OperationMessage = "Saving tasks and calculating float.";
                        oBulkOperationLogResponse = UpdateBulkOperationSS(oBulkOperationLogRequest);
                        oBulkOperationLogRequest.BulkOperationId = oBulkOperationLogResponse.BulkOperationId;

                        // The overload that takes a DataTable writes the late dates. Float is
                        // computed only after this write succeeds.
                        eDataManagerReturnCode = UpdateLateDates(oRequest, oLateDatesDataTables);

                        if (eDataManagerReturnCode == CEnumerator.ReturnCode.Successful)
                        {
                            //update total float on all rows with late dates
                            GetAllWBSTasks(oRequest, ref oAllWBSTasksDataset);
                            if (oAllWBSTasksDataset != null && oAllWBSTasksDataset.Tables != null && oAllWBSTasksDataset.Tables[0] != null && oAllWBSTasksDataset.Tables[0].Rows != null)
                            {
                                // These columns start as DBNull. Rows whose float cannot be
                                // computed keep DBNull in all three.
                                oAllWBSTasksDataset.Tables[0].Columns.Add("PRIORITY", typeof(System.Int32));
                                oAllWBSTasksDataset.Tables[0].Columns.Add("TOTAL_FLOAT", typeof(System.Int32));
                                oAllWBSTasksDataset.Tables[0].Columns.Add("PROCESS_CODE", typeof(System.String));

                                foreach (DataRow oRow in oAllWBSTasksDataset.Tables[0].Rows)
                                {
                                    tTaskEarlyStartDate = tTaskEarlyFinishDate = tTaskLateStartDate = tTaskLateFinishDate = tTaskActFinishDate = DateTime.MinValue;
                                    dTimespanDecimal = dFloatMinutes = -1;
                                    if (oRow["EARLY_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(oRow["EARLY_START_DATE"].ToString()))
                                    {
                                        DateTime.TryParse(oRow["EARLY_START_DATE"].ToString(), out tTaskEarlyStartDate);
                                    }
                                    if (oRow["EARLY_FINISH_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(oRow["EARLY_FINISH_DATE"].ToString()))
                                    {
                                        DateTime.TryParse(oRow["EARLY_FINISH_DATE"].ToString(), out tTaskEarlyFinishDate);
                                    }
                                    if (oRow["LATE_START_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(oRow["LATE_START_DATE"].ToString()))
                                    {
                                        DateTime.TryParse(oRow["LATE_START_DATE"].ToString(), out tTaskLateStartDate);
                                    }
                                    if (oRow["LATE_FINISH_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(oRow["LATE_FINISH_DATE"].ToString()))
                                    {
                                        DateTime.TryParse(oRow["LATE_FINISH_DATE"].ToString(), out tTaskLateFinishDate);
                                    }
                                    if (oRow["ACT_FINISH_DATE"] != DBNull.Value && !string.IsNullOrWhiteSpace(oRow["ACT_FINISH_DATE"].ToString()))
                                    {
                                        DateTime.TryParse(oRow["ACT_FINISH_DATE"].ToString(), out tTaskActFinishDate);
                                    }
                                    // Start float is the duration GetDurationFromStartFinishDates
                                    // returns between early start and late start, negated when the
                                    // late start comes first. For example, an early start at 09:00
                                    // and a late start at 11:00 on one working day give 120;
                                    // swapped, they give -120.
                                    if (tTaskEarlyStartDate != DateTime.MinValue && tTaskLateStartDate != DateTime.MinValue)
                                    {
                                        if (tTaskEarlyStartDate <= tTaskLateStartDate)
                                        {
                                            dTimespanDecimal = GetDurationFromStartFinishDates(oCalendarWeek, tTaskEarlyStartDate, tTaskLateStartDate);
                                        }
                                        else
                                        {
                                            dTimespanDecimal = GetDurationFromStartFinishDates(oCalendarWeek, tTaskLateStartDate, tTaskEarlyStartDate);
                                            dTimespanDecimal = dTimespanDecimal * (-1);
                                        }
                                        dFloatMinutes = dTimespanDecimal;
                                    }

                                    if (tTaskEarlyFinishDate != DateTime.MinValue && tTaskLateFinishDate != DateTime.MinValue)
                                    {
                                        if (tTaskEarlyFinishDate <= tTaskLateFinishDate)
                                        {
                                            dTimespanDecimal = GetDurationFromStartFinishDates(oCalendarWeek, tTaskEarlyFinishDate, tTaskLateFinishDate);
                                        }
                                        else
                                        {
                                            dTimespanDecimal = GetDurationFromStartFinishDates(oCalendarWeek, tTaskLateFinishDate, tTaskEarlyFinishDate);
                                            dTimespanDecimal = dTimespanDecimal * (-1);
                                        }
                                        // The finish value replaces the start value when it is at
                                        // least as large, so with both present the float is the
                                        // larger of the two: a start float of -60 and a finish
                                        // float of 30 give 30. With only finish dates present, the
                                        // finish value is compared against -1, so a finish float
                                        // of -120 leaves -1 and the row is skipped.
                                        if (dTimespanDecimal >= dFloatMinutes)
                                        {
                                            dFloatMinutes = dTimespanDecimal;
                                        }
                                    }
                                    if (dFloatMinutes != -1)
                                    {
                                        // Unfinished tasks with zero or negative float get
                                        // PRIORITY 2; every other task, including finished ones,
                                        // gets 0. TOTAL_FLOAT is the float truncated toward zero,
                                        // so 90.6 minutes is stored as 90.
                                        if (dFloatMinutes <= 0 && tTaskActFinishDate == DateTime.MinValue)
                                        {
                                            oRow["PRIORITY"] = 2;
                                            oRow["TOTAL_FLOAT"] = (int)dFloatMinutes;
                                            oRow["PROCESS_CODE"] = sTaskCode;
                                        }
                                        else
                                        {
                                            oRow["PRIORITY"] = 0;
                                            oRow["TOTAL_FLOAT"] = (int)dFloatMinutes;
                                            oRow["PROCESS_CODE"] = sTaskCode;
                                        }
                                    }
                                }
                                // The method's result rests on this save. If it fails, the result
                                // stays SQLFailure even though the late dates were already
                                // written.
                                if (UpdateTotalFloat(oRequest, oAllWBSTasksDataset.Tables[0]) == CEnumerator.ReturnCode.Successful)
                                    eReturnCode = CEnumerator.ReturnCode.Successful;
                            }
                        }

                        // This message is sent whether or not the two saves succeeded.
                        oBulkOperationLogRequest.OperationMessage = "Late date schedule Complete.";
                        oBulkOperationLogResponse = UpdateBulkOperationSS(oBulkOperationLogRequest);
                        oBulkOperationLogRequest.BulkOperationId = oBulkOperationLogResponse.BulkOperationId;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text goes to moBaton.Messages as an error and to the bulk log with
                // an "Exception: " prefix. eReturnCode is left as it was.
                oMessageList = new List<string>();
                oMessageList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicTranslationKeys.Exception, oMessageList, 1), "", -1, -1, "", (int)CEnumerator.MessageType.AllocatedTo, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.SQLFailure);

                //Exception in logging process in Sync Bulk Operation page.
                oBulkOperationLogRequest.OperationMessage = "Exception: " + ex.Message;
                oBulkOperationLogResponse = UpdateBulkOperationSS(oBulkOperationLogRequest);
                oBulkOperationLogRequest.BulkOperationId = oBulkOperationLogResponse.BulkOperationId;
            }
            finally
            {
                // Runs on every path, so each BeginCall is paired with an EndCall.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndCall);
                oDiagnostics = null;
                oMessageList = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Runs the UpdateTaskRemainingDurationFromWBSId statement with WBSId as its only
        /// parameter. Returns Successful only when ExecuteSQL reports it; exceptions are logged and
        /// give SQLFailure.
        /// </summary>
        public CEnumerator.ReturnCode UpdateRemainingDuration(RescheduleTaskDetails oRequest)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SQLFailure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oMessageList = null;
            List<string> oVariableList;
            string sSQL = string.Empty;
           

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginCall);

                CDBManager oDB = new CDBManager(ref moBaton);
                oVariableList = new List<string>();
                oVariableList.Add(oRequest.WBSId.ToString());


               sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicSQLs.UpdateTaskRemainingDurationFromWBSId, oVariableList);
                if (oDB.ExecuteSQL(sSQL) == CEnumerator.ReturnCode.Successful)
                    eReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                oMessageList = new List<string>();
                oMessageList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicTranslationKeys.Exception, oMessageList, 1), "", -1, -1, "", (int)CEnumerator.MessageType.AllocatedTo, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.SQLFailure);
            }
            finally
            {
                
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndCall);
                oDiagnostics = null;
                oMessageList = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Loads the tasks to reschedule into oDsRescheduleTasks. Which groups of tasks the query
        /// includes is controlled by three request flags, passed to it as 1 or 0.
        /// </summary>
        public CEnumerator.ReturnCode GetUnCompletedTaskForReschedule(RescheduleTaskDetails oRequest, string sProcessCode, ref DataSet oDsRescheduleTasks)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SQLFailure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            List<string> oVariableList;
            string sSQL;
            List<string> oMessageList = null;
            int iznIncludeZeroTasks = 0;
            int iznIncludeFinishDateNotElapsedWIPTasks = 0;
            int iznIncludeFinishDateElapsedTasks = 0;

            CDBManager oDB;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginCall);
                oDB = new CDBManager(ref moBaton);
                // The ref argument is replaced with an empty DataSet before querying. Once the
                // database manager exists, the caller never gets its old DataSet back, even if the
                // query throws.
                oDsRescheduleTasks = new DataSet();

                // Each bool flag becomes 1 when true and 0 otherwise; for example, setting only
                // RescheduleZeroTasks gives "1", "0", "0".
                if (oRequest.RescheduleZeroTasks == true)
                    iznIncludeZeroTasks = 1;
                if (oRequest.RescheduleFinishDateNotElapsedWIPTasks == true)
                    iznIncludeFinishDateNotElapsedWIPTasks = 1;
                if (oRequest.RescheduleFinishDateElapsedTasks == true)
                    iznIncludeFinishDateElapsedTasks = 1;

                // Parameters are handed over by position: WBS id, process code, cutoff date, then
                // the three flags. Changing this order changes which value fills each slot of the
                // template.
                oVariableList = new List<string>();
                oVariableList.Add(oRequest.WBSId.ToString());
                oVariableList.Add(sProcessCode);
                // A fixed pattern with the invariant culture gives the same text under any thread
                // culture, kept to millisecond precision.
                oVariableList.Add(oRequest.UncompletedTaskDate.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                oVariableList.Add(iznIncludeZeroTasks.ToString());
                oVariableList.Add(iznIncludeFinishDateNotElapsedWIPTasks.ToString());
                oVariableList.Add(iznIncludeFinishDateElapsedTasks.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicSQLs.GetUnCompletedTaskForReschedule, oVariableList);

                oDsRescheduleTasks = oDB.GetData(sSQL);
                // Success is reported whenever GetData returns without throwing, whatever it
                // returns.
                eReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                oMessageList = new List<string>();
                oMessageList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.BizLogicTranslationKeys.Exception, oMessageList, 1), "", -1, -1, "", (int)CEnumerator.MessageType.AllocatedTo, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.SQLFailure);
            }
            finally
            {
                
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndCall);
                oDiagnostics = null;
                oMessageList = null;
                oVariableList = null;
            }
            return eReturnCode;
        }
    }
}
