/*
 * Derives forecast start dates for schedule tasks from predecessor strings such as "5SS+2d", and
 * rewrites the predecessor strings of the tasks named in a changed link list so that they point
 * back at the edited task. ChangePredecessorsOfAllSuccessors parses each entry and finds the task
 * with that serial number. It rebuilds that task's Predecessors in place, then works out a start
 * with GetDatesBasedOnPredecessors, checks it with CheckConstraintViolated and, on a violation,
 * takes GetStartDateBasedOnConstraints instead. Forecast dates on the shared list are overwritten
 * only for the constraint check and then restored, so date changes leave only as TaskToUpdate
 * records. GetTaskParents and GetTaskChildren walk the ParentTaskId hierarchy recursively and also
 * feed summary-task predecessors into their descendants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.WorkBreakdownStructure;
using Wrench_Utilities;
using Wrench_Shared;
using System.Text.RegularExpressions;
using System.Collections;
using System.Data;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    /// <summary>
    /// WBS business logic class.
    /// </summary>
    public partial class CWorkBreakdownStructure
    {
        #region Public methods

        /// <summary>
        /// This method returns the dates for a task based on its predecessor date
        /// </summary>
        /// <param name="predecessorValue">prdecessor value for a particular task</param>
        /// <param name="taskId">TaskId whose date we are looking for</param>
        /// <param name="scheduleTaskList">Complete task List</param>
        /// <returns>Calculated Date</returns>
        public DateTime GetDatesBasedOnPredecessors(CalendarWeekDetails calendarWeekDetails, string predecessorValue, int taskId, ref List<ScheduleTaskDetails> scheduleTaskList)
        {
            // Every public method here pairs a diagnostics Start with a Stop in its finally block,
            // so the Stop also runs when an exception escapes.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DateTime calculatedDate = DateTime.MinValue;
            // maxDate keeps the latest date across all entries and is the return value; it stays
            // DateTime.MinValue when the task is not found or when no entry names a predecessor
            // with both forecast dates.
            DateTime maxDate = DateTime.MinValue;
            bool isEffortDrivenPredecessor = false;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                // The task being scheduled is looked up by TaskId, while the predecessors it names
                // are looked up by SLNO further down; FirstOrDefault yields null when no task
                // matches.
                ScheduleTaskDetails fromTask = scheduleTaskList.Where(x => x.TaskId == taskId).FirstOrDefault();
                // A TaskId of 0 is treated the same as a missing task, and the method returns
                // DateTime.MinValue for it.
                if (fromTask != null && fromTask.TaskId != 0)
                {
                    //if the task is LOE, derive prdecessors for it from its summary task
                    if (GetTaskParents(fromTask.ParentTaskId, scheduleTaskList).Where(x => !String.IsNullOrWhiteSpace(x.Predecessors)).Count() > 0)
                    {
                        // A comma is added only when there is already text, so the inherited
                        // entries join as extra entries; for example "3FS+2d" plus a parent with
                        // "7" becomes "3FS+2d,7".
                        if (!string.IsNullOrWhiteSpace(predecessorValue))
                        {
                            predecessorValue += ",";
                        }
                        // GetTaskParents returns the direct parent and every ancestor above it, so
                        // every summary level that has predecessors contributes them. The ", "
                        // separator leaves leading spaces, which the parsing below tolerates
                        // because it works with regex matches and Trim.
                        predecessorValue += string.Join(", ", GetTaskParents(fromTask.ParentTaskId, scheduleTaskList).Where(x => !String.IsNullOrWhiteSpace(x.Predecessors)).Select(x => x.Predecessors).ToArray());
                    }
                    // This is the duration of the task being scheduled, not of its predecessor.
                    // The FF and SF cases subtract it to turn a finish-based link into a start
                    // date.
                    decimal fromTaskDuration = fromTask.BudgetedDuration;
                    // A null value becomes one empty entry. That entry parses to serial number 0
                    // and is used only if some task has SLNO 0.
                    string[] predecessors = (predecessorValue ?? string.Empty).Split(new char[] { ',' });
                    for (int i = 0; i < predecessors.Length; i++)
                    {
                        isEffortDrivenPredecessor = false;
                        if (!string.IsNullOrWhiteSpace(predecessors[i]))
                        {
                            // This test is reset per entry, so only an entry that contains "ed" or
                            // "eday" is treated as effort driven. Any entry containing the letters
                            // "ed" matches, wherever they appear.
                            if (predecessors[i].ToLower().Contains("eday") || predecessors[i].ToLower().Contains("ed"))
                            {
                                isEffortDrivenPredecessor = true;
                            }
                        }

                        // The entry is split at the sign of its lag: "5SS+2d" gives ["5SS", "2d"]
                        // and "5FS-3d" gives ["5FS", "3d"].
                        string[] details = predecessors[i].Split(new char[] { '+', '-' });

                        // The first run of digits is the predecessor's serial number, for example
                        // 5 from "5SS".
                        string strSlNo = Regex.Match(details[0], @"\d+").Value.Trim();
                        int predecessorSlNo = 0;
                        // If no digits are found, TryParse fails and the serial number stays 0.
                        int.TryParse(strSlNo, out predecessorSlNo);

                        // The first non-digit run after trimming is the relation: "5SS" gives
                        // "SS". Trimming first keeps a leading space from being read as the
                        // relation.
                        string relation = Regex.Match(details[0].Trim(), @"\D+").Value.Trim();
                        // A bare serial number such as "7" has no letters, so it defaults to a
                        // finish-to-start link.
                        if (string.IsNullOrWhiteSpace(relation))
                        {
                            relation = "FS";
                        }
                        int lag = 0;
                        if (details.Length > 1 && !string.IsNullOrWhiteSpace(details[1]))
                        {
                            // Only the first run of digits counts as the lag, so the lag is always
                            // a whole number: "2d" gives 2 and "1.5d" gives 1.
                            int.TryParse(Regex.Match(details[1], @"\d+").Value.Trim(), out lag);

                            // The sign comes from whether the whole entry contains a minus, so
                            // "5FS-3d" gives a lag of -3.
                            if (predecessors[i].Contains("-"))
                            {
                                lag = 0 - lag;
                            }
                        }
                        // Predecessors are matched on SLNO. If several tasks share the serial
                        // number, only the first one found is used.
                        List<ScheduleTaskDetails> fromTasks = scheduleTaskList.Where(x => predecessorSlNo == x.SLNO).ToList();

                        if (fromTasks != null && fromTasks.Count > 0)
                        {
                            // A predecessor without both forecast dates is skipped entirely and
                            // cannot raise maxDate.
                            if (fromTasks[0].ForecastStartDate != null && fromTasks[0].ForecastFinishDate != null)
                            {
                                DateTime fromStartDate = fromTasks[0].ForecastStartDate.Value;
                                DateTime fromFinishDate = fromTasks[0].ForecastFinishDate.Value;
                                // An inactive predecessor is passed through: its own predecessors
                                // are resolved recursively. Inside that call, the inactive task's
                                // duration and its parents' predecessors apply.
                                if (fromTasks[0].IsInactive == 1)
                                {
                                    calculatedDate = GetDatesBasedOnPredecessors(calendarWeekDetails, fromTasks[0].Predecessors, fromTasks[0].TaskId, ref scheduleTaskList);
                                }
                                else
                                {
                                    // Effort-driven links move by calendar days and then snap the
                                    // result to a start in the calendar, instead of counting
                                    // working time through GetScheduleDate.
                                    if (isEffortDrivenPredecessor)
                                    {
                                        switch (relation.ToUpper())
                                        {
                                            case "FS":
                                                //consider only weekend and holidays for effort driven predecessor
                                                calculatedDate = fromFinishDate.AddMinutes(lag * 60 * 24);
                                                calculatedDate = GetClosestStartDateInCalendar(calculatedDate, calendarWeekDetails);
                                                break;
                                            case "SS":
                                                //consider only weekend and holidays for effort driven predecessor
                                                calculatedDate = fromStartDate.AddMinutes(lag * 60 * 24);
                                                calculatedDate = GetClosestStartDateInCalendar(calculatedDate, calendarWeekDetails);
                                                break;
                                            case "FF":
                                                //consider only weekend and holidays for effort driven predecessor
                                                calculatedDate = fromFinishDate.AddMinutes(((lag - (double)fromTaskDuration)) * 60 * 24);
                                                calculatedDate = GetClosestStartDateInCalendar(calculatedDate, calendarWeekDetails);
                                                break;
                                            case "SF":
                                                //consider only weekend and holidays for effort driven predecessor
                                                calculatedDate = fromStartDate.AddMinutes(((lag - (double)fromTaskDuration)) * 60 * 24);
                                                calculatedDate = GetClosestStartDateInCalendar(calculatedDate, calendarWeekDetails);
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // Non-effort links count working time through
                                        // GetScheduleDate. The overload with true as the fourth
                                        // argument is used only when the duration is positive and
                                        // the offset is not negative.
                                        switch (relation.ToUpper())
                                        {
                                            case "FS":
                                                // A zero-duration task or a negative lag takes the
                                                // three-argument call instead.
                                                if (fromTaskDuration > decimal.Zero && lag >= 0)
                                                {
                                                    calculatedDate = GetScheduleDate(calendarWeekDetails, fromFinishDate, lag, true);
                                                }
                                                else
                                                {
                                                    calculatedDate = GetScheduleDate(calendarWeekDetails, fromFinishDate, lag);
                                                }
                                                break;
                                            case "SS":
                                                if (fromTaskDuration > decimal.Zero && lag >= 0)
                                                {
                                                    calculatedDate = GetScheduleDate(calendarWeekDetails, fromStartDate, lag, true);
                                                }
                                                else
                                                {
                                                    calculatedDate = GetScheduleDate(calendarWeekDetails, fromStartDate, lag);
                                                }
                                                break;
                                            case "FF":
                                                // The offset is lag minus duration. Lag 5 with
                                                // duration 3 gives +2 and the true overload; lag 2
                                                // with duration 3 gives -1 and the default overload.
                                                if (lag > 0 && fromTaskDuration > decimal.Zero)
                                                {
                                                    if ((lag - fromTaskDuration) >= decimal.Zero)
                                                    {
                                                        calculatedDate = GetScheduleDate(calendarWeekDetails, fromFinishDate, lag - fromTaskDuration, true);
                                                    }
                                                    else
                                                    {
                                                        calculatedDate = GetScheduleDate(calendarWeekDetails, fromFinishDate, lag - fromTaskDuration);
                                                    }
                                                }
                                                else
                                                {
                                                    calculatedDate = GetScheduleDate(calendarWeekDetails, fromFinishDate, lag - fromTaskDuration);
                                                }
                                                break;
                                            case "SF":

                                                // SF uses the same offset rules as FF, counted from
                                                // the predecessor's start.
                                                if (lag > 0 && fromTaskDuration > decimal.Zero)
                                                {
                                                    if ((lag - fromTaskDuration) >= decimal.Zero)
                                                    {
                                                        calculatedDate = GetScheduleDate(calendarWeekDetails, fromStartDate, lag - fromTaskDuration, true);
                                                    }
                                                    else
                                                    {
                                                        calculatedDate = GetScheduleDate(calendarWeekDetails, fromStartDate, lag - fromTaskDuration);
                                                    }
                                                }
                                                else
                                                {
                                                    calculatedDate = GetScheduleDate(calendarWeekDetails, fromStartDate, lag - fromTaskDuration);
                                                }
                                                break;
                                        }
                                    }
                                }

                                // The latest date across all predecessor entries wins, so the task
                                // starts after its most restrictive predecessor.
                                if (calculatedDate > maxDate)
                                {
                                    maxDate = calculatedDate;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Stop);
                oDiag = null;
            }
            return maxDate;
        }

        /// <summary>
        /// Yields the task whose TaskId equals parentId and then, recursively, its own parent, up
        /// to the point where no task has the requested id. The result is a lazy LINQ query, and
        /// Union drops repeated items.
        /// </summary>
        public IEnumerable<ScheduleTaskDetails> GetTaskParents(int parentId, List<ScheduleTaskDetails> completeTasks)
        {
            return completeTasks.Where(x => x.TaskId == parentId) // base case
            .Union(
                completeTasks.Where(x => x.TaskId == parentId)
                             .SelectMany(y => GetTaskParents(y.ParentTaskId, completeTasks)) // recursive call
            );
        }

        /// <summary>
        /// This method gets the start date based on the constraints of the item.
        /// </summary>
        /// <param name="scheduleTaskDetails">task which needs to be validated</param>
        /// <returns>calculated start date</returns>
        public DateTime GetStartDateBasedOnConstraints(CalendarWeekDetails calendarWeekDetails, ScheduleTaskDetails scheduleTaskDetails)
        {
            // Start-type constraints return the constraint date itself. Finish-type constraints
            // count the task's duration backwards from the constraint date, so "Must finish on"
            // the 20th with duration 5 calls GetScheduleDate for the 20th with -5.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // The result stays DateTime.MinValue when there is no constraint date or the
            // constraint type matches none of the cases.
            DateTime newStartDate = DateTime.MinValue;
            DateTime calculatedDate = DateTime.MinValue;
            string taskConstraintType = scheduleTaskDetails.ConstraintType;
            DateTime? taskConstraintDate = scheduleTaskDetails.ConstraintDate;
            decimal fromTaskDuration = scheduleTaskDetails.BudgetedDuration;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                if (taskConstraintDate != null)
                {
                    // The constraint names are compared as exact, case-sensitive strings, and they
                    // must match the ones in CheckConstraintViolated.
                    switch (taskConstraintType)
                    {
                        case "Must start on":
                            newStartDate = taskConstraintDate.Value;
                            break;
                        case "Must finish on":
                            calculatedDate = taskConstraintDate.Value;
                            newStartDate = GetScheduleDate(calendarWeekDetails, calculatedDate, decimal.Zero - fromTaskDuration, false);
                            break;
                        case "Start no earlier than":
                            newStartDate = taskConstraintDate.Value;
                            break;
                        case "Start no later than":
                            newStartDate = taskConstraintDate.Value;
                            break;
                        case "Finish no earlier than":
                            calculatedDate = taskConstraintDate.Value;
                            newStartDate = GetScheduleDate(calendarWeekDetails, calculatedDate, decimal.Zero - fromTaskDuration, false);
                            break;
                        case "Finish no later than":
                            calculatedDate = taskConstraintDate.Value;
                            newStartDate = GetScheduleDate(calendarWeekDetails, calculatedDate, decimal.Zero - fromTaskDuration, false);
                            break;
                    }
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Stop);
                oDiag = null;
            }
            return newStartDate;
        }

        /// <summary>
        /// This method changes the predecessors of the tasks which are the successors to the task whose predecessors are changed.
        /// </summary>
        /// <param name="scheduleTask">Task which has predecessors changed.</param>
        /// <param name="newValue">New value of the Predecessors</param>
        /// <param name="oldValue">old value of the Predecessors</param>
        /// <param name="scheduleTaskList">Complete list of task</param>
        /// <returns>List of the field changes to apply to the tasks.</returns>
        public List<TaskToUpdate> ChangePredecessorsOfAllSuccessors(CalendarWeekDetails calendarWeekDetails, ScheduleTaskDetails scheduleTask, string newValue, string oldValue, ref List<ScheduleTaskDetails> scheduleTaskList)
        {
            // Each entry of newValue names a task to receive a link back to scheduleTask, with
            // that entry's relation and lag. The returned list holds Predecessors and
            // ForecastStartDate changes with their old and new values.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DateTime calculatedDate = DateTime.MinValue;
            decimal fromTaskDuration;
            bool isEffortDrivenPredecessor = false;
            List<TaskToUpdate> taskChangeList = new List<TaskToUpdate>();
            string newPredeccessors = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                // Each comma-separated entry is handled on its own, and the per-entry state is
                // reset at the top of the loop.
                string[] newSplitPredecessors = newValue.Split(new char[] { ',' });
                string[] oldSplitPredecessors = oldValue.Split(new char[] { ',' });
                if (oldSplitPredecessors != null && oldSplitPredecessors.Length > 0)
                {
                    for (int j = 0; j < oldSplitPredecessors.Length; j++)
                    {
                        oldSplitPredecessors[j] = oldSplitPredecessors[j].Trim();
                    }
                }
                //finding out which items in the split predecessor field of the schedule tasks to update
                if (newSplitPredecessors != null && newSplitPredecessors.Length > 0)
                {
                    for (int i = 0; i < newSplitPredecessors.Length; i++)
                    {
                        isEffortDrivenPredecessor = false;
                        calculatedDate = DateTime.MinValue;
                        // As in the loop above, the effort-driven flag is reset for each entry
                        // here.
                        if (newSplitPredecessors[i].ToLower().Contains("ed") || newSplitPredecessors[i].ToLower().Contains("eday"))
                        {
                            isEffortDrivenPredecessor = true;
                        }
                        // The rebuilt predecessor string is started afresh for each target task.
                        newPredeccessors = string.Empty;
                        string[] predecessorDetails = newSplitPredecessors[i].Split(new char[] { '+', '-' });
                        // Here the serial number identifies the task whose predecessor list is
                        // rewritten, not a predecessor.
                        string strSlNo = Regex.Match(predecessorDetails[0], @"\d+").Value.Trim();
                        int successorSlNo = 0;
                        int.TryParse(strSlNo, out successorSlNo);

                        string relation = Regex.Match(predecessorDetails[0].Trim(), @"\D+").Value.Trim();
                        if (relation == null || relation == "")
                        {
                            relation = "FS";
                        }
                        // The lag is kept twice: the digits as text for rebuilding the entry and a
                        // signed int for choosing the sign. "8SS-2d" gives "2" and -2, and the
                        // rebuilt entry reads "…SS-2d".
                        string lag = "0";
                        int strLag = 0;
                        if (predecessorDetails.Length > 1 && predecessorDetails[1] != null && predecessorDetails[1] != "")
                        {
                            lag = Regex.Match(predecessorDetails[1], @"\d+").Value.Trim();
                            int.TryParse(lag, out strLag);

                            if (newSplitPredecessors[i].Contains("-"))
                            {
                                strLag = 0 - strLag;
                            }
                        }

                        //get the task which changes predecessor value
                        ScheduleTaskDetails taskToChange = scheduleTaskList.Where(x => successorSlNo == x.SLNO).FirstOrDefault();
                        // Entries naming no task, or a task with TaskId 0, produce no changes.
                        if (taskToChange != null && taskToChange.TaskId != 0)
                        {
                            int taskId = taskToChange.TaskId;
                            // oldPredecessors is the target's current string, which is compared
                            // against the rebuilt one to decide whether a Predecessors change is
                            // recorded.
                            string oldPredecessors = taskToChange.Predecessors;

                            if (oldPredecessors != "" && oldPredecessors != null)
                            {
                                // Existing entries are copied in their original order. Only the
                                // entry pointing at scheduleTask is replaced, so the target's
                                // other links survive.
                                string[] oldPredecessorDetails = oldPredecessors.Split(new char[] { ',' });
                                if (oldPredecessorDetails != null && oldPredecessorDetails.Length > 0)
                                {
                                    bool isOldSlNoPresent = false;
                                    for (int k = 0; k < oldPredecessorDetails.Length; k++)
                                    {
                                        // The serial number is read from the part before any sign,
                                        // the same way GetDatesBasedOnPredecessors reads it.
                                        string strOldSlNo = Regex.Match(oldPredecessorDetails[k].Split(new char[] { '+', '-' })[0], @"\d+").Value.Trim().ToUpper();
                                        int oldSlNo = 0;
                                        int.TryParse(strOldSlNo, out oldSlNo);

                                        //since scheduleTask list used to find the prdecessors are not having the newly created vale of the generated schno of the task, we need to add them manually
                                        if (oldSlNo == scheduleTask.SLNO)
                                        {
                                            isOldSlNoPresent = true;
                                            // The rebuilt entry is serial number, upper-cased
                                            // relation, sign, lag digits, then "ed" or "d". For
                                            // example, SLNO 4 with relation "ss", lag 2 and no
                                            // effort flag gives "4SS+2d".
                                            newPredeccessors += (!string.IsNullOrWhiteSpace(newPredeccessors) ? ", " : "") + scheduleTask.SLNO + relation.ToUpper() + (strLag >= 0 ? "+" : "-") + lag + (isEffortDrivenPredecessor ? "ed" : "d");
                                        }
                                        else
                                        {
                                            // Entries that name other tasks are kept as they were,
                                            // only trimmed, and joined with ", ".
                                            newPredeccessors += (!string.IsNullOrWhiteSpace(newPredeccessors) ? ", " : "") + oldPredecessorDetails[k].Trim();
                                        }
                                    }

                                    // If the target had no link to scheduleTask yet, the new entry
                                    // is appended after its existing ones.
                                    if (!isOldSlNoPresent)
                                    {
                                        newPredeccessors += (!string.IsNullOrWhiteSpace(newPredeccessors) ? ", " : "") + scheduleTask.SLNO + relation.ToUpper() + (strLag >= 0 ? "+" : "-") + lag + (isEffortDrivenPredecessor ? "ed" : "d");
                                    }
                                }
                                else
                                {
                                    newPredeccessors += (!string.IsNullOrWhiteSpace(newPredeccessors) ? ", " : "") + scheduleTask.SLNO + relation.ToUpper() + (strLag >= 0 ? "+" : "-") + lag + (isEffortDrivenPredecessor ? "ed" : "d");

                                }
                            }
                            else
                            {
                                // A target with no predecessors gets just the single new entry.
                                newPredeccessors += (!string.IsNullOrWhiteSpace(newPredeccessors) ? ", " : "") + scheduleTask.SLNO + relation.ToUpper() + (strLag >= 0 ? "+" : "-") + lag + (isEffortDrivenPredecessor ? "ed" : "d");


                            }

                            //if the task is a summary, then update all the children under it also
                            if (taskToChange.IsSummary == "1")
                            {
                                // GetTaskChildren returns the summary itself and all its
                                // descendants; filtering out summaries leaves only the non-summary
                                // tasks below it.
                                var taskChildren = GetTaskChildren(taskToChange.TaskId, scheduleTaskList).Where(x => x.IsSummary != "1");
                                if (taskToChange.Predecessors != newPredeccessors)
                                {
                                    // The change is recorded before the field is overwritten, so
                                    // OldValue keeps the previous string.
                                    taskChangeList.Add(new TaskToUpdate { FieldName = "Predecessors", TaskId = taskId, OldValue = taskToChange.Predecessors, NewValue = newPredeccessors });
                                }
                                // Writing the new string onto the summary before the children are
                                // scheduled lets GetDatesBasedOnPredecessors pick it up through
                                // GetTaskParents for each child.
                                taskToChange.Predecessors = newPredeccessors;
                                foreach (ScheduleTaskDetails task in taskChildren)
                                {
                                    DateTime? tempScheduleStart;
                                    DateTime? tempScheduleEnd;
                                    // The child's own predecessors are passed in; the summary's
                                    // rewritten links are added inside the call through the parent
                                    // walk.
                                    calculatedDate = GetDatesBasedOnPredecessors(calendarWeekDetails, task.Predecessors, task.TaskId, ref scheduleTaskList);
                                    fromTaskDuration = task.BudgetedDuration;
                                    tempScheduleStart = task.ForecastStartDate;
                                    tempScheduleEnd = task.ForecastFinishDate;
                                    // The proposed dates are written onto the task only because
                                    // CheckConstraintViolated reads them from the task object.
                                    task.ForecastStartDate = calculatedDate;
                                    task.ForecastFinishDate = GetScheduleDate(calendarWeekDetails, calculatedDate, fromTaskDuration);
                                    // The constraint is checked on the child with its temporary
                                    // dates, and the constraint start is taken from the child.
                                    if (CheckConstraintViolated(task))
                                    {
                                        // On a violation, the start implied by the child's own
                                        // constraint replaces the predecessor-derived date.
                                        calculatedDate = GetStartDateBasedOnConstraints(calendarWeekDetails, task);
                                    }
                                    // The original dates are put back, so the shared list keeps
                                    // its old forecast dates and the new start appears only in
                                    // taskChangeList.
                                    task.ForecastStartDate = tempScheduleStart;
                                    task.ForecastFinishDate = tempScheduleEnd;

                                    // The child's start is compared against the new date.
                                    if (task.ForecastStartDate != calculatedDate)
                                    {
                                        // OldValue is the restored start, so the record pairs the
                                        // existing date with the proposed one.
                                        taskChangeList.Add(new TaskToUpdate { FieldName = "ForecastStartDate", TaskId = task.TaskId, OldValue = task.ForecastStartDate, NewValue = calculatedDate });
                                    }
                                }
                            }
                            else
                            {
                                // The start is recalculated unless both an actual start and an
                                // actual finish are recorded.
                                if (taskToChange.ActualStartDate == null || taskToChange.ActualFinishDate == null)
                                {
                                    DateTime? tempScheduleStart = null, tempScheduleEnd = null;
                                    // The rebuilt string is passed directly because
                                    // taskToChange.Predecessors is not updated until after the
                                    // date work. Predecessors from the task's ancestors are still
                                    // added inside the call.
                                    calculatedDate = GetDatesBasedOnPredecessors(calendarWeekDetails, newPredeccessors, taskId, ref scheduleTaskList);
                                    fromTaskDuration = taskToChange.BudgetedDuration;
                                    tempScheduleStart = taskToChange.ForecastStartDate;
                                    tempScheduleEnd = taskToChange.ForecastFinishDate;
                                    taskToChange.ForecastStartDate = calculatedDate;
                                    // As with the summary children, the dates are set only
                                    // temporarily for the constraint check.
                                    taskToChange.ForecastFinishDate = GetScheduleDate(calendarWeekDetails, calculatedDate, fromTaskDuration);
                                    if (CheckConstraintViolated(taskToChange))
                                    {
                                        calculatedDate = GetStartDateBasedOnConstraints(calendarWeekDetails, taskToChange);
                                    }
                                    // The old dates are restored before the comparison, so the
                                    // recorded OldValue is the task's existing start.
                                    taskToChange.ForecastStartDate = tempScheduleStart;
                                    taskToChange.ForecastFinishDate = tempScheduleEnd;

                                    if (taskToChange.ForecastStartDate != calculatedDate)
                                    {
                                        taskChangeList.Add(new TaskToUpdate { FieldName = "ForecastStartDate", TaskId = taskId, OldValue = taskToChange.ForecastStartDate, NewValue = calculatedDate });
                                    }
                                }
                                // For non-summary tasks the Predecessors change is recorded after
                                // any date change, and only when the string actually differs.
                                if (taskToChange.Predecessors != newPredeccessors)
                                {
                                    taskChangeList.Add(new TaskToUpdate { FieldName = "Predecessors", TaskId = taskId, OldValue = taskToChange.Predecessors, NewValue = newPredeccessors });
                                }
                                // Updating the shared list in place means later entries in the
                                // same call see the rewritten links.
                                taskToChange.Predecessors = newPredeccessors;
                            }
                        }
                    }
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Stop);
                oDiag = null;
            }
            return taskChangeList;
        }


        /// <summary>
        /// Returns the task's direct children, every deeper descendant found recursively, and the
        /// task itself. Union drops repeats, and the recursion ends at tasks with no children.
        /// </summary>
        public IEnumerable<ScheduleTaskDetails> GetTaskChildren(int taskId, List<ScheduleTaskDetails> completeTasks)
        {
            return completeTasks.Where(x => x.ParentTaskId == taskId) // Parent
                .Union(completeTasks.Where(x => x.ParentTaskId == taskId) // Children
                    .SelectMany(y => GetTaskChildren(y.TaskId, completeTasks))) // Grand-children
                .Union(completeTasks.Where(x => x.TaskId == taskId)); // Self
        }

        /// <summary>
        /// This method checks if the constraints for a particular task is violated or not.
        /// </summary>
        /// <param name="scheduleTaskDetails">object of that task which needs to be validated.</param>
        /// <returns>true or false based on whether the constraint is violated or not.</returns>
        public bool CheckConstraintViolated(ScheduleTaskDetails scheduleTaskDetails)
        {
            // Reports a violation only when both forecast dates and a constraint date exist. It
            // returns false for a missing date or an unrecognised constraint type.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            bool result = false;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                if (scheduleTaskDetails.ForecastStartDate != null && scheduleTaskDetails.ForecastFinishDate != null)
                {
                    DateTime forecastStartDate = (DateTime)scheduleTaskDetails.ForecastStartDate;
                    DateTime forecastFinishDate = (DateTime)scheduleTaskDetails.ForecastFinishDate;
                    string taskConstraintType = scheduleTaskDetails.ConstraintType;
                    DateTime? taskConstraintDate = scheduleTaskDetails.ConstraintDate;
                    if (taskConstraintDate != null)
                    {
                        switch (taskConstraintType)
                        {
                            // The "Must" cases need exact equality, time of day included, so the
                            // same day at a different time counts as a violation.
                            case "Must start on":
                                if (forecastStartDate != taskConstraintDate)
                                {
                                    result = true;
                                }
                                break;
                            case "Must finish on":
                                if (forecastFinishDate != taskConstraintDate)
                                {
                                    result = true;
                                }
                                break;
                            // The "no earlier" and "no later" cases compare in one direction only.
                            // For example, "Start no earlier than" the 10th with a forecast start
                            // on the 9th is a violation.
                            case "Start no earlier than":
                                if (forecastStartDate < taskConstraintDate)
                                {
                                    result = true;
                                }
                                break;
                            case "Start no later than":
                                if (forecastStartDate > taskConstraintDate)
                                {
                                    result = true;
                                }
                                break;
                            // The finish-type bounds are checked against the forecast finish,
                            // which callers set just before calling this method.
                            case "Finish no earlier than":
                                if (forecastFinishDate < taskConstraintDate)
                                {
                                    result = true;
                                }
                                break;
                            case "Finish no later than":
                                if (forecastFinishDate > taskConstraintDate)
                                {
                                    result = true;
                                }
                                break;
                        }
                    }
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Stop);
                oDiag = null;
            }
            return result;
        }
        #endregion
    }
}
