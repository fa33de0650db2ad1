/*
 * Runs a backward scheduling pass over a task DataSet whose first table holds one row per link
 * from a task (TASK_ID) to a successor (SUCC_TASK_ID), carrying the relation TYPE, LAG and ELAG on
 * the link row and the task's own dates and duration. GetMinLateFinishChildren walks a task's link
 * rows, reads each successor's row, and takes the earliest date allowed across all successors. It
 * recurses through inactive links and uses GetClosestFinishDateInCalendar to move elapsed-lag
 * dates into working time. ManageConstraintsLateDates moves a task's late dates to satisfy its
 * constraint and writes PROCESS_CODE on every row of the task, and IsAllChildrenProcessed reads
 * that column as the mark of a processed successor. The DataSet is passed by ref and edited in
 * place, so all these methods share it. All methods except GetClosestFinishDateInCalendar catch
 * exceptions and add the message to moBaton.Messages, and UpdateBulkOperationSS records progress
 * of a bulk operation for a WBS.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Radar;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.WorkBreakdownStructure;
using Wrench_MessageBank;
using Wrench_Utilities;
using System.Linq;
using System.ComponentModel.DataAnnotations;


namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region methods
            
        /// <summary>
        /// This method update task constraint set during manage constraints process  
        /// </summary>
        public CEnumerator.ReturnCode ManageConstraintsLateDates(int iChildTaskid, ref DataSet oDsAllTasks, string sProcessCode, CalendarWeekDetails calendarWeekDetails)
        {
            // Stays NoAction unless the loop ends without an exception, so Success means every row
            // of the task was read. On a failure the caller gets NoAction and a message in
            // moBaton.Messages.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.NoAction;
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            List<string> oMessageParameters = null;
            int ConstraintType = 0;
            decimal Newduration = 0;
            // Starts at -1 and becomes 1 when a constraint case changes a date. Only the value 1
            // triggers the write-back below.
            int IsUpdate = -1;
            DateTime ConstraintDate = DateTime.MinValue;
            DateTime LateStartDate = DateTime.MinValue;
            DateTime LateFinishDate = DateTime.MinValue;
            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                // A task has one row per successor link, so this can return several rows for the
                // same TASK_ID, and each one is read in turn.
                var TaskData = (from trow in (oDsAllTasks.Tables[0].Select("TASK_ID = " + iChildTaskid)).Distinct() select trow).ToList();
                foreach (DataRow oRow in TaskData)
                {
                    // A value that does not parse gives DateTime.MinValue, and a ConstraintDate of
                    // MinValue is treated below as no constraint at all.
                    DateTime.TryParse(@oRow["LATE_START_DATE"].ToString(), out LateStartDate);
                    DateTime.TryParse(@oRow["LATE_FINISH_DATE"].ToString(), out LateFinishDate);
                    DateTime.TryParse(@oRow["CONSTRAINT_DATE"].ToString(), out ConstraintDate);
                    decimal.TryParse(@oRow["BUDGETED_DURATION"].ToString(), out Newduration);   
                    int DurationInMins = (int)(Newduration);
                    int.TryParse(@oRow["CONSTRAINT_TYPE"].ToString(), out ConstraintType);
                    // Only constraint types 3 to 8 with a set date can change anything. Types 0 to
                    // 2, any type above 8, or an empty constraint date leave the late dates as
                    // they were read.
                    if (ConstraintType > 2 && ConstraintDate != DateTime.MinValue)
                    {
                        // Type 3 pins the late start to the constraint date whether it is earlier
                        // or later. The late finish is then rebuilt from it by GetScheduleDate
                        // with the budgeted duration.
                        if (ConstraintType == 3)
                        {
                            if (LateStartDate != ConstraintDate)
                            {
                                LateStartDate = ConstraintDate;
                                LateFinishDate = GetScheduleDate(calendarWeekDetails, LateStartDate, Newduration,false);
                                IsUpdate = 1;
                            }
                        }
                        else if (ConstraintType == 5)
                        {
                            // Type 5 only raises a late start that is before the constraint date.
                            // A late start on or after it is kept.
                            if (LateStartDate < ConstraintDate)
                            {
                                LateStartDate = ConstraintDate;
                                LateFinishDate = GetScheduleDate(calendarWeekDetails, LateStartDate, Newduration,false);
                                IsUpdate = 1;
                            }
                        }
                         else if (ConstraintType == 6)
                        {
                            // Type 6 only lowers a late start that is after the constraint date.
                            // An earlier late start is kept.
                            if (LateStartDate > ConstraintDate)
                            {
                                LateStartDate = ConstraintDate;
                                LateFinishDate = GetScheduleDate(calendarWeekDetails, LateStartDate, Newduration,false);
                                IsUpdate = 1;
                            }
                        }
                        else if (ConstraintType == 4)
                        {
                            // Type 4 pins the late finish. The late start comes from
                            // GetScheduleDate with the duration negated, for example 5 becomes -5,
                            // starting from the finish.
                            if (LateFinishDate != ConstraintDate)
                            {
                                LateFinishDate = ConstraintDate;
                                LateStartDate = GetScheduleDate(calendarWeekDetails, LateFinishDate, decimal.Zero-Newduration,false);
                                IsUpdate = 1;
                            }
                        }
                        else if (ConstraintType == 7)
                        {
                            // Type 7 only raises a late finish that is before the constraint date.
                            if (LateFinishDate < ConstraintDate)
                            {
                                LateFinishDate = ConstraintDate;
                                LateStartDate = GetScheduleDate(calendarWeekDetails, LateFinishDate, decimal.Zero - Newduration, false);
                                IsUpdate = 1;
                            }
                        }
                        else if (ConstraintType == 8)
                        {
                            // Type 8 only lowers a late finish that is after the constraint date.
                            if (LateFinishDate > ConstraintDate)
                            {
                                LateFinishDate = ConstraintDate;
                                LateStartDate = GetScheduleDate(calendarWeekDetails, LateFinishDate, decimal.Zero - Newduration, false);
                                IsUpdate = 1;
                            }
                        }
                    }
                    if (IsUpdate == 1)
                    {
                        // Every row of the task, one per successor link, gets the same late dates
                        // and process code, so any link row read later shows the same values. The
                        // non-null PROCESS_CODE is what IsAllChildrenProcessed reads as processed.
                        foreach (DataRow oRow2 in oDsAllTasks.Tables[0].Select("TASK_ID = '" + iChildTaskid + "'"))
                        {
                            oRow2["LATE_START_DATE"] = LateStartDate;
                            oRow2["LATE_FINISH_DATE"] = LateFinishDate;
                            oRow2["PROCESS_CODE"] = sProcessCode;
                        }
                    }
                }
                oReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                // The exception text is the only message parameter. The method returns normally,
                // with NoAction, instead of rethrowing.
                oMessageParameters = new List<string>();
                oMessageParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure,
                                                            1,
                                                            oMessageParameters,
                                                            1));
            }
            finally
            {
                // Runs on success and on failure, so the End diagnosis always pairs with the Begin
                // logged at the start.
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                diagnostics = null;
                oMessageParameters = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// This method checks whether all successor tasks of a task are processed
        /// </summary>
        /// <param name="iChildTaskId">Identifier of Child Task</param>
        /// <returns>flag determining whether all children alre processed</returns>
        public bool IsAllChildrenProcessed(int iChildTaskId, ref DataSet oDsAllTasks)
        {
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            List<string> oMessageParameters = null;
            // Starts true, so a task with no rows, or whose rows all have a zero, empty or
            // non-numeric SUCC_TASK_ID, counts as having all children processed. After an
            // exception, the value reached so far is returned.
            bool bIsAllChildrenProcessed = true;
            List<DataRow> oResult;
            int SuccTaskId=0;
            try
            {

                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                var TaskData = (from trow in oDsAllTasks.Tables[0].Select("TASK_ID = " + iChildTaskId)
                                select trow).ToList();
                foreach (DataRow oRow1 in TaskData)
                {
                        // A failed parse sets SuccTaskId to 0, which the check below skips, so a
                        // blank successor column means that row has no successor.
                        int.TryParse(@oRow1["SUCC_TASK_ID"].ToString(),out SuccTaskId);
                        if (SuccTaskId > 0)
                        {
                            oResult = (from row in oDsAllTasks.Tables[0].Select("TASK_ID = " + SuccTaskId) select row).ToList();
                            // A successor id with no rows of its own in the table counts as not
                            // processed, and the scan stops at once.
                            if (oResult == null || oResult.Count == 0)
                            {
                                bIsAllChildrenProcessed = false;
                                break;

                            }
                            else
                            {
                                // One row of the successor with a null PROCESS_CODE is enough to
                                // return false. ManageConstraintsLateDates sets this column on all
                                // rows of a task together.
                                oResult = (from row in oDsAllTasks.Tables[0].Select("TASK_ID = " + SuccTaskId + " AND PROCESS_CODE IS NULL")
                                          select row).ToList();

                                if (oResult != null && oResult.Count > 0)
                                {
                                    bIsAllChildrenProcessed = false;
                                    break;
                                }

                            }
                        }
                }
            }
            catch (Exception oException)
            {
                oMessageParameters = new List<string>();
                oMessageParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure,
                                                            1,
                                                            oMessageParameters,
                                                            1));
            }
            finally
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                diagnostics = null;
                oMessageParameters = null;
            }
            return bIsAllChildrenProcessed;
        }
        /// <summary>
        /// This method checks whether all successor tasks of a task have actual start and finish dates
        /// </summary>
        /// <param name="iChildTaskId">Identifier of Child Task</param>
        /// <returns>flag determining whether all successors are completed</returns>
        public bool IsAllSuccessorsCompleted(int iChildTaskId, ref DataSet oDsAllTasks)
        {
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            List<string> oMessageParameters = null;
            // As in IsAllChildrenProcessed, starts true, so a task without usable successor ids
            // counts as having all successors completed.
            bool bIsAllSuccessorsCompleted = true;
            List<DataRow> oResult;
            int SuccTaskId = 0;
            try
            {

                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                var TaskData = (from trow in oDsAllTasks.Tables[0].Select("TASK_ID = " + iChildTaskId)
                                select trow).ToList();
                foreach (DataRow oRow1 in TaskData)
                {
                        int.TryParse(@oRow1["SUCC_TASK_ID"].ToString(), out SuccTaskId);
                        if (SuccTaskId > 0)
                        {
                            oResult = (from row in oDsAllTasks.Tables[0].Select("TASK_ID = " + SuccTaskId)
                                       select row).ToList();
                            // A successor id with no rows in the table counts as not completed and
                            // ends the scan.
                            if (oResult == null || oResult.Count == 0)
                            {
                                bIsAllSuccessorsCompleted = false;
                                break;

                            }
                            else
                            {
                                // A successor counts as completed only if none of its rows lacks
                                // ACT_START_DATE or ACT_FINISH_DATE. One such row gives false.
                                oResult = (from row in oDsAllTasks.Tables[0].Select("TASK_ID = " + SuccTaskId + "AND (ACT_START_DATE IS NULL OR ACT_FINISH_DATE IS NULL)")
                                           select row).ToList();

                                if (oResult != null && oResult.Count > 0)
                                {
                                    bIsAllSuccessorsCompleted = false;
                                    break;
                                }

                            }
                        }
                }
            }
            catch (Exception oException)
            {
                oMessageParameters = new List<string>();
                oMessageParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure,
                                                            1,
                                                            oMessageParameters,
                                                            1));
            }
            finally
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                diagnostics = null;
                oMessageParameters = null;
            }
            return bIsAllSuccessorsCompleted;
        }

        /// <summary>
        /// This method gets the minimum late finish date from all successor tasks and returns to calling function
        /// </summary>
        /// <param name="iParentTaskId">Task for which processing is being done</param>
        /// <param name="iParentTaskDuration">Duration of Task for which processing is being done</param>
        /// <returns>Minimum late finish date</returns>
        public DateTime GetMinLateFinishChildren(int iParentTaskId, int iParentTaskDuration,CalendarWeekDetails calendarWeekDetails,
            ref DataSet oDsAllTasks)
        {
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            List<string> oMessageParameters = null;
            // Starts at DateTime.MaxValue and only ever goes down. A task with no successor found
            // in the table therefore returns MaxValue, which callers must read as no limit from
            // successors. For example, links giving day 10 and day 8 return day 8.
            DateTime oReturnDate = DateTime.MaxValue;
            DateTime oCalculatedDate = DateTime.MinValue;
            string sRelation = string.Empty; ;
            string sELag = string.Empty;

            DateTime dLateStartDate = DateTime.MinValue;
            DateTime dLateFinishDate = DateTime.MinValue;
            int iLagValue = 0;
            List<DataRow> oResult;
            int SuccTaskId = 0;
            DataRow oPredTaskRow = null;
            decimal taskduration = 0;
            DateTime ResumeDate =DateTime.MinValue;
            DateTime calculatedSUBDate = DateTime.MinValue;
            decimal duration;
            decimal percentComplete;
            bool isElag = false;
            int IsInactive = 0;
            int intTaskDuration = 0;
            int SuccTaskCalendarID = 0;
            DateTime forcast_start_date = System.DateTime.MinValue;
            DateTime forcast_finish_date = System.DateTime.MinValue;
            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                var TaskData = (from trow in oDsAllTasks.Tables[0].Select("TASK_ID = " + iParentTaskId)
                                select trow).ToList();
                foreach (DataRow oRow1 in TaskData)
                {
                    // These per-link values are reset on each row, so an elapsed lag, inactive
                    // flag, forecast date or progress date from one successor does not carry into
                    // the next.
                    forcast_start_date = System.DateTime.MinValue;
                    forcast_finish_date = System.DateTime.MinValue;
                    sELag = string.Empty;
                    isElag = false;
                    IsInactive =0;
                    intTaskDuration = 0;
                    calculatedSUBDate = DateTime.MinValue;
                    // A zero or non-numeric successor id skips the row entirely.
                    int.TryParse(@oRow1["SUCC_TASK_ID"].ToString(), out SuccTaskId);
                    if (SuccTaskId > 0)
                    {
                        oResult = (from row in oDsAllTasks.Tables[0].Select("TASK_ID = " + SuccTaskId)
                                   select row).ToList();
                        if (oResult != null && oResult.Count > 0)
                        {
                            // Only the first row of the successor is read for its dates, duration,
                            // progress and resume date.
                            oPredTaskRow = oResult[0];
                            // The relation type and lags come from this task's link row. The dates
                            // and duration come from the successor's row.
                            sRelation = oRow1["TYPE"].ToString();
                            // A lag such as "3d" becomes "3". A value that still does not parse as
                            // an int sets iLagValue to 0.
                            string temp = oRow1["LAG"].ToString().Replace("d","");
                            // ELAG counts only if something is left after the "d" is removed. A
                            // blank ELAG, or one that is just "d", falls back to the ordinary LAG.
                            if(!string.IsNullOrWhiteSpace(oRow1["ELAG"].ToString()) && !string.IsNullOrWhiteSpace(oRow1["ELAG"].ToString().Replace("d", "")))
                            {
                                sELag = oRow1["ELAG"].ToString().Replace("d", "");
                                isElag = true;
                            }
                            if (!string.IsNullOrWhiteSpace(oRow1["IS_INACTIVE"].ToString()))
                            {
                                int.TryParse(@oRow1["IS_INACTIVE"].ToString(), out IsInactive);
                            }
                             // The successor's duration as a whole number is used only when
                             // recursing through an inactive link. A decimal text such as "2.5"
                             // fails int.TryParse and gives 0.
                             int.TryParse(@oPredTaskRow["BUDGETED_DURATION"].ToString(), out intTaskDuration);
                            int.TryParse(temp, out iLagValue);
                            if(oPredTaskRow["TASK_CALENDAR_ID"]!= DBNull.Value && ! string.IsNullOrWhiteSpace(oPredTaskRow["TASK_CALENDAR_ID"].ToString()))
                            {
                                 int.TryParse(@oPredTaskRow["TASK_CALENDAR_ID"].ToString(), out SuccTaskCalendarID);
                            }
                            DateTime.TryParse(@oRow1["FORECAST_START_DATE"].ToString(), out forcast_start_date);
                            DateTime.TryParse(@oRow1["FORECAST_FINISH_DATE"].ToString(), out forcast_finish_date);
                           
                            DateTime.TryParse(@oPredTaskRow["LATE_START_DATE"].ToString(), out dLateStartDate);
                            DateTime.TryParse(@oPredTaskRow["LATE_FINISH_DATE"].ToString(), out dLateFinishDate);
                            DateTime.TryParse(@oPredTaskRow["RESUME_DATE"].ToString(), out ResumeDate);
                            decimal.TryParse(@oPredTaskRow["BUDGETED_DURATION"].ToString(), out duration);
                            decimal.TryParse(@oPredTaskRow["PERCENT_COMPLETED"].ToString(), out percentComplete);
                            // For a successor already partly done, the completed share is found
                            // first. For example, a duration of 10 at 40 percent gives 4.
                            // calculatedSUBDate is then GetScheduleDate from the successor's late
                            // start with that amount, and it acts as a lower bound further down.
                            if (percentComplete > 0)
                            {
                                taskduration = duration * (percentComplete / 100);

                                calculatedSUBDate = GetScheduleDate(calendarWeekDetails, dLateStartDate, taskduration, false);
                                
                            }
                            var durationInMinutes = (int)duration;
                            // An inactive link is passed through: the successor's own successors
                            // are evaluated recursively, with the successor's duration as the task
                            // duration. That result becomes this link's date, and TYPE and lag on
                            // this link are ignored.
                            if (IsInactive == 1)
                            {

                                oCalculatedDate = GetMinLateFinishChildren(SuccTaskId, intTaskDuration, calendarWeekDetails, ref oDsAllTasks);

                            }
                            else if (!isElag)
                            {
                                // Each case starts from the successor's late start (FS, SS) or
                                // late finish (FF, SF). It applies the negated lag, plus this
                                // task's duration for SS and SF, through GetScheduleDate, and the
                                // boolean arguments vary by case.
                                switch (sRelation)
                                {
                                    case "FS":
                                        // A task with positive duration and a non-negative lag
                                        // takes the first group of calls. A negative lag or a zero
                                        // duration goes to the call with both flags false.
                                        if (iParentTaskDuration > 0 && iLagValue >= 0)
                                        {
                                           
                                            // With zero lag the offset is 0, and the call uses
                                            // both flags true. This break leaves the switch, so
                                            // the call below is not made.
                                            if (iLagValue == 0)
                                            {
                                                 oCalculatedDate = GetScheduleDate(calendarWeekDetails,dLateStartDate,(decimal)(0 - iLagValue),true,true);
                                                break;
                                            }
                                            if ((iLagValue + iParentTaskDuration) > 0)
                                            {
                                                 oCalculatedDate = GetScheduleDate(calendarWeekDetails,dLateStartDate,(decimal)(0 - iLagValue),true,false);
                                            }
                                            else
                                            {
                                                oCalculatedDate = GetScheduleDate(calendarWeekDetails, dLateStartDate, (decimal)(0 - iLagValue), false, false);
                                            }
                                        }
                                        else
                                        {
                                            // A negative lag turns into a positive offset here; a
                                            // lag of -2 gives +2 from the successor's late start.
                                            oCalculatedDate = GetScheduleDate(calendarWeekDetails, dLateStartDate, (decimal)(0 - iLagValue), false, false);
                                        }
                                        break;
                                    case "SS":
                                         if (iParentTaskDuration >= 0 && iLagValue >= 0)
                                        {
                                            // The offset is the task duration minus the lag. For
                                            // example, a late start at day 20, lag 3 and duration
                                            // 5 give +2. When the duration equals the lag, the
                                            // offset is 0 and the call with both flags true is
                                            // used instead.
                                            if ((iParentTaskDuration - iLagValue) == 0)
                                            {
                                                oCalculatedDate = GetScheduleDate(calendarWeekDetails, dLateStartDate, (decimal)(0 - iLagValue + iParentTaskDuration), true, true);
                                            }
                                            else
                                            {
                                          oCalculatedDate = GetScheduleDate(calendarWeekDetails,dLateStartDate,(decimal)(0 - iLagValue + iParentTaskDuration), true,false,true);
                                            }
                                        }
                                        else
                                        {
                                            oCalculatedDate =GetScheduleDate(calendarWeekDetails,dLateStartDate,(decimal)(0 - iLagValue + iParentTaskDuration),false);
                                        }                                        
                                        break;
                                    case "FF":
                                       // Only a positive lag uses the call with the first flag
                                       // true. A zero or negative lag uses the other form.
                                       if (iLagValue > 0)
                                        {
                                            oCalculatedDate = GetScheduleDate(calendarWeekDetails,dLateFinishDate,(decimal)(0 - iLagValue),true,false);
                                        }
                                        else
                                        {
                                             oCalculatedDate = GetScheduleDate(calendarWeekDetails, dLateFinishDate, (decimal)(0 - iLagValue), false);
                                        }
                                        break;
                                    case "SF":
                                         // The offset is duration minus lag from the successor's
                                         // late finish. For example, lag 2 and duration 5 give +3.
                                         oCalculatedDate = GetScheduleDate(calendarWeekDetails, dLateFinishDate, (decimal)(0 - iLagValue + iParentTaskDuration),false);
                                        break;
                                }
                            }
                            else
                            {
                               // The elapsed lag replaces the ordinary lag. Text that does not
                               // parse as an int gives 0.
                               int.TryParse(sELag, out iLagValue);
                                switch (sRelation)
                                {
                                    case "FS":
                                       
                                        // Elapsed lag days become minutes at 24*60 = 1440 per day,
                                        // counted straight through non-working time. An ELAG of
                                        // "2d" moves back 2880 minutes, and
                                        // GetClosestFinishDateInCalendar then pulls the result
                                        // back into working time.
                                        oCalculatedDate = dLateStartDate.AddMinutes((double)(0 - iLagValue  * 24*60));
                                        oCalculatedDate = GetClosestFinishDateInCalendar(oCalculatedDate, calendarWeekDetails);                                                                                 
                                        break;
                                    case "SS":
                                        // For start-to-start with an elapsed lag, the date goes
                                        // back by the lag and forward by this task's duration,
                                        // both taken as elapsed days.
                                        oCalculatedDate = dLateStartDate.AddMinutes((double)((0 - iLagValue + iParentTaskDuration) *24* 60));
                                        oCalculatedDate = GetClosestFinishDateInCalendar(oCalculatedDate, calendarWeekDetails);
                                        break;
                                    case "FF":
                                        // The successor's late finish moves back by the lag in
                                        // elapsed days before being snapped to the calendar.
                                        oCalculatedDate = dLateFinishDate.AddMinutes((double)(0 - iLagValue *24*60));
                                        oCalculatedDate = GetClosestFinishDateInCalendar(oCalculatedDate, calendarWeekDetails);
                                        break;
                                    case "SF":
                                        // For start-to-finish with an elapsed lag, the date goes
                                        // back from the successor's late finish by the lag and
                                        // forward by the duration, both taken as elapsed days.
                                        oCalculatedDate = dLateFinishDate.AddMinutes((double)((0 - iLagValue + iParentTaskDuration) * 24 * 60));
                                        oCalculatedDate = GetClosestFinishDateInCalendar(oCalculatedDate, calendarWeekDetails);
                                        break;
                                }

                            }
                            // For a partly done successor, the date from the relation is passed
                            // through GetScheduleDate again with the completed share.
                            if (percentComplete > 0)
                            {
                                oCalculatedDate = GetScheduleDate(calendarWeekDetails, oCalculatedDate, taskduration,false);
                            }
                            // DateTime and Resume Date comparision
                            if(ResumeDate> oCalculatedDate)
                            {
                                // A resume date later than the computed date replaces it. A resume
                                // date at exactly 08:00:00 is first passed through
                                // GetClosestFinishDateInCalendar.
                                if (ResumeDate.Hour == 8 && ResumeDate.Minute == 0 && ResumeDate.Second == 0)
                                ResumeDate = GetClosestFinishDateInCalendar(ResumeDate, calendarWeekDetails);
                                oCalculatedDate = ResumeDate;

                            }
                            else if (calculatedSUBDate > oCalculatedDate)
                            {
                                // Only checked when the resume date did not win. calculatedSUBDate
                                // stays MinValue for a successor with no progress, so it can
                                // replace the date only when progress exists.
                                if (calculatedSUBDate.Hour == 8 && calculatedSUBDate.Minute == 0 && calculatedSUBDate.Second == 0)
                                    calculatedSUBDate = GetClosestFinishDateInCalendar(calculatedSUBDate, calendarWeekDetails);

                                oCalculatedDate = calculatedSUBDate;

                            }
                            // Keeps the earliest date over all links, because the task must finish
                            // in time for its most demanding successor.
                            if (oCalculatedDate < oReturnDate)
                            {
                                oReturnDate = oCalculatedDate;

                            }
                        }
                    }
                }
            }
            catch (Exception oException)
            {
                // After an exception, the earliest date from the links processed so far is
                // returned, or MaxValue if none were processed.
                oMessageParameters = new List<string>();
                oMessageParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure,
                                                            1,
                                                            oMessageParameters,
                                                            1));
            }
            finally
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                diagnostics = null;
                oMessageParameters = null;
            }
            return oReturnDate;
        }
        /// <summary>
        /// This function returns a date that can be assigned to currentDate based on calendar
        /// </summary>
        public DateTime GetClosestFinishDateInCalendar(DateTime currentDate, CalendarWeekDetails calendarWeekDetails)
        {
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            // Stays MinValue if neither branch below assigns it.
            DateTime finishDate = DateTime.MinValue;
            List<DayOfWeek> WorkingDays;
            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                // (day + 6) % 7 gives the previous weekday, so Sunday 0 wraps to Saturday 6. The
                // loop steps back until it finds a day with sessions, and it can only end if
                // WorkingDays holds at least one entry.
                int ln = (int)currentDate.DayOfWeek;
                DayOfWeek closestWorkingDay = currentDate.DayOfWeek;//get current day week
                while(calendarWeekDetails.WorkingDays.Where(x=>x.Day == closestWorkingDay).Count() == 0)
                {
                    ln = (((int)closestWorkingDay) + 6) % 7;
                    closestWorkingDay = (DayOfWeek)ln;
                }

                // The chosen day's sessions, ordered by start time, so the first one holds the
                // earliest From.
                var workingDayTimings = calendarWeekDetails.WorkingDays.Where(x => x.Day == closestWorkingDay)
                   .Select(z =>z.Session).OrderBy(y=>y.From).ToList();
                int dayDelta = 0;
                for (int i = 0; i < workingDayTimings.Count; i++)
                {
                    // Each session's times are moved onto currentDate's date. A session whose From
                    // and To fall on different days counts as crossing midnight, so its To is
                    // placed on the day before currentDate.
                    if (workingDayTimings[i].From.Day != workingDayTimings[i].To.Day)
                    {
                        workingDayTimings[i].From = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, workingDayTimings[i].From.Hour, workingDayTimings[i].From.Minute, workingDayTimings[i].From.Second);
                        workingDayTimings[i].To = new DateTime(currentDate.AddDays(-1).Year, currentDate.AddDays(-1).Month, currentDate.AddDays(-1).Day, workingDayTimings[i].To.Hour, workingDayTimings[i].To.Minute, workingDayTimings[i].To.Second);

                    }
                    else { 
                        
                        workingDayTimings[i].From = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, workingDayTimings[i].From.Hour, workingDayTimings[i].From.Minute, workingDayTimings[i].From.Second);
                        workingDayTimings[i].To = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, workingDayTimings[i].To.Hour, workingDayTimings[i].To.Minute, workingDayTimings[i].To.Second);

                    }
                }
                dayDelta = 0;
                // A time before the day's first session start is mapped to the end of the previous
                // working day.
                if (currentDate < (workingDayTimings.Select(x => x.From).Min())) //if currentdate is lesser than minimumStartTime
                { 
                    // The search starts from the day before currentDate, and dayDelta counts the
                    // further non-working days passed. For Monday 06:00 with Monday to Friday
                    // sessions ending 17:00, Sunday and Saturday are skipped, dayDelta is 2, and
                    // the result is Monday minus 3 days, Friday, at 17:00.
                    ln = (((int)currentDate.DayOfWeek) + 6) % 7;
                    closestWorkingDay = (DayOfWeek)ln;
                    while (calendarWeekDetails.WorkingDays.Where(x => x.Day == closestWorkingDay).Count() == 0)
                    {
                        ln = (((int)closestWorkingDay) + 6) % 7;
                        closestWorkingDay = (DayOfWeek)ln;

                        //we use day delta to find how many days we have subtracted so that we can substract the difference from the calculated date
                        dayDelta++;
                    }

                    workingDayTimings = calendarWeekDetails.WorkingDays.Where(x => x.Day == closestWorkingDay)
                        .Select(z => z.Session).OrderBy(y => y.From).ToList();
                    // The latest session end of that working day sets the time of day.
                    finishDate = workingDayTimings.Select(x=>x.To).Max();
                    finishDate = new DateTime (currentDate.AddDays(0 - dayDelta - 1).Year, currentDate.AddDays(0 - dayDelta - 1).Month, currentDate.AddDays(0 - dayDelta - 1).Day,
                            finishDate.Hour, finishDate.Minute, finishDate.Second);
                }  
                else //current data time lies between the working time 
                {
                    // Sessions are scanned in From order. A time inside a session is kept as it
                    // is. Otherwise the To of the last session that ended before the time is
                    // taken.
                    for(int j=0;j<workingDayTimings.Count;j++)
                    {
                        // With sessions 08:00 to 12:00 and 13:00 to 17:00, 10:00 is kept, 12:30
                        // gives 12:00, and 18:00 gives 17:00.
                        if(currentDate >= workingDayTimings[j].From && currentDate <= workingDayTimings[j].To)
                        {
                           finishDate = currentDate;
                            break;
                        }
                        else if(currentDate > workingDayTimings[j].To && (j == workingDayTimings.Count - 1 || currentDate < workingDayTimings[j + 1].From))
                        {
                            finishDate = workingDayTimings[j].To;
                            break;
                        }
                    }
                }
                // The distinct working weekdays in list order, used to find the entry before the
                // finish's weekday, wrapping from the first entry to the last.
                WorkingDays = calendarWeekDetails.WorkingDays.Select(x => x.Day).Distinct().ToList();
                var currentFinishDayIndex = WorkingDays.IndexOf(finishDate.DayOfWeek);
                if (calendarWeekDetails.Holidays != null && calendarWeekDetails.Holidays.Count > 0)
                {
                    // The end time used after skipping a holiday is the latest session end of
                    // that previous working day, and it is worked out only once.
                    DateTime prevWorkingDayEndTime = ((calendarWeekDetails.WorkingDays.Where(x => x.Day == WorkingDays[(currentFinishDayIndex - 1 + WorkingDays.Count()) % WorkingDays.Count()]).Select(y => y.Session).Select(z => z.To)).Max());
                        while (calendarWeekDetails.Holidays.Where(x => x.Year == finishDate.Year && x.Month == finishDate.Month && x.Day == finishDate.Day).Distinct().Count() > 0) {
                            // Each holiday step goes back Math.Max(dayDelta, 1) days, so at least
                            // one day, and sets the time to prevWorkingDayEndTime. It repeats
                            // while the new date is still a holiday; with dayDelta 0, a holiday
                            // Wednesday becomes Tuesday.
                            finishDate = new DateTime(finishDate.AddDays(0 - Math.Max(dayDelta, 1)).Year, finishDate.AddDays(0 - Math.Max(dayDelta, 1)).Month, finishDate.AddDays(0 - Math.Max(dayDelta, 1)).Day,
                            prevWorkingDayEndTime.Hour, prevWorkingDayEndTime.Minute, prevWorkingDayEndTime.Second);
                        }
                }
            }

            finally
            {
                // There is no catch in this method, so an exception reaches the caller after the
                // End diagnosis is logged. GetMinLateFinishChildren catches it in its own handler.
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                diagnostics = null;
            }

            return finishDate;
            
            
        }

        /// <summary>
        /// This method creates Bulk Operation Log 
        /// </summary>
        /// <param name="oRequest"></param>
        public WBSBulkOperationLogResponse UpdateBulkOperationSS(WBSBulkOperationLogRequest oRequest)
        {
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            List<string> oMessageParameters = null;
            // Returned even after a failure, in which case BulkOperationId keeps its default
            // value.
            WBSBulkOperationLogResponse response = new WBSBulkOperationLogResponse();
                        
            int iBulkOperationId = -1;
            DataSet oDsTable = new DataSet();
            CUtility oUtility = new CUtility(ref moBaton);

            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                //Get Bulk Operation Identifier. If WBS Id Exists, that indicates that a Bulk Operation was started for the project earlier. Get the identifier of latest one (if any).
                if (oRequest.BulkOperationId <= 0)
                {
                    // The id found is written back into the request, so the caller's request
                    // object holds it after the call.
                    oUtility.GetBulkOperationIdentifier(CEnumerator.Objects.WBS, oRequest.OperationId, ref iBulkOperationId);
                    oRequest.BulkOperationId = iBulkOperationId;
                }

                

                oDsTable = new DataSet();
                // The schema DataSet from the utility replaces the empty one. It must contain an
                // INPUT_MAIN table for the row below.
                oDsTable = oUtility.GetSchemaBulkOperation();

                //Input Data
                DataRow oRow = oDsTable.Tables["INPUT_MAIN"].NewRow();
                // Exactly one row is sent per call, and PROCESS_ID is always 1.
                oRow["PROCESS_ID"] = 1;
                oRow["PROCESS_COUNT"] = oRequest.ProcessedCount;
                oRow["PROCESS_STATUS"] = oRequest.Status;
                // A null OperationMessage throws here; the exception is caught below, so nothing
                // is sent to UpdateBulkOperation.
                oRow["REMARKS"] = oRequest.OperationMessage.ToString();
                // The code is built from the WBS id; for example, WBSId 42 gives "WBS_42".
                oRow["BULK_OPERATION_CODE"] = "WBS_" + oRequest.WBSId;
                oRow["BULK_OPERATION_ID"] = oRequest.BulkOperationId;
                oRow["TOTAL_COUNT"] = oRequest.TotalCount;
                oDsTable.Tables["INPUT_MAIN"].Rows.Add(oRow);

                oUtility.UpdateBulkOperation(oDsTable);
                // Only reached when UpdateBulkOperation returns without throwing, so a failed
                // update leaves the response id unset.
                response.BulkOperationId = oRequest.BulkOperationId;
                

            }
            catch (Exception oException)
            {
                oMessageParameters = new List<string>();
                oMessageParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure,
                                                            1,
                                                            oMessageParameters,
                                                            1));
            }
            finally
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                diagnostics = null;
                oMessageParameters = null;
            }
            return response;
        }
        #endregion
    }
}
