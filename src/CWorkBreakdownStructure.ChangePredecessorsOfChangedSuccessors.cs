/*
 * Keeps the two-way links between schedule tasks in step: when one task's successor or predecessor
 * text is edited, the opposite list on each linked task is rewritten, and each rewrite is recorded
 * as a TaskToUpdate for the caller. Both linking methods follow the same path. They split the old
 * and new text on commas and find the removed links by comparing serial numbers. For added or
 * changed entries they rebuild the back-reference on the linked task, then strip the
 * back-reference from every task whose link was removed. Tasks are found by SLNO in the shared
 * scheduleTaskList and changed in place, so later steps compare against strings that earlier steps
 * already rewrote. ConvertToDateTime separately turns free text into a DateTime, first by general
 * parsing and then by trying a fixed list of exact formats. Each method sends Start and End
 * diagnosis calls to a CDiagnostics built from moBaton, with End in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.WorkBreakdownStructure;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_MessageBank;
namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Takes the task whose successor text changed, with its new and old text. For each
        /// successor it rewrites that task's Predecessors so the back-link matches, and it returns
        /// one TaskToUpdate for every Predecessors string that actually changed. Objects in
        /// scheduleTaskList are changed directly, so the caller already holds the new strings when
        /// the list comes back.
        /// </summary>
        public List<TaskToUpdate> ChangePredecessorsOfChangedSuccessors(ScheduleTaskDetails scheduleTask, string newValue, string oldValue, ref List<ScheduleTaskDetails> scheduleTaskList)
        {
            // Start is signalled at the top of the try and End in the finally, so the pair is sent
            // even when parsing throws partway through.
            CDiagnostics oBusinessLogicDiagnostics = new(ref moBaton);
            // Collects the change records in the order the edits happen; nothing is written
            // anywhere except into this list and the task objects.
            List<TaskToUpdate> lstTaskToUpdate = new();
            // Working buffer for the rebuilt Predecessors string; it is cleared before each entry
            // and each task so text never carries over between tasks.
            string successorPlusAdjustment = string.Empty;
            bool isEndSuccessor = false;
            // A null or blank old value becomes empty, so the Split below gives a single empty
            // entry instead of throwing.
            if (oldValue == null || string.IsNullOrWhiteSpace(oldValue))
                oldValue = string.Empty;
            // newValue is split without a null check, so callers must pass a string. An empty one
            // gives one blank entry, and that blank entry starts the removal sweep in the main
            // loop.
            string[] arNewSuccessors = newValue.Split(',');
            string[] oldSuccessors = oldValue.Split(',');
            // Serial numbers of links that exist in the old text but in no new entry. They are
            // filled before the main loop and used both inside it and in the final pass.
            List<int> removedSuccessorSlNos = new List<int>();
            List<int> newSuccessorSlNos = new List<int>();
            try
            {
                oBusinessLogicDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);


                // Old entries are trimmed so that the exact-text comparison in the main loop
                // ignores spaces around commas.
                if (oldSuccessors != null && oldSuccessors.Length > 0)
                {
                    for (int i = 0; i < oldSuccessors.Length; i++)
                    {
                        oldSuccessors[i] = oldSuccessors[i].Trim();
                    }
                }
                // The serial number of each new entry is the first run of digits in the text
                // before the first '+' or '-'. For example, "12SS+3d" gives 12, and an entry with
                // no digits parses to 0.
                for (int i = 0; i < arNewSuccessors.Length; i++)
                {
                    var arNewSucc = System.Text.RegularExpressions.Regex.Match(arNewSuccessors[i].Split('+', '-')[0], @"\d+").Value.Trim().ToUpper();
                    int newSuccNo = 0;
                    int.TryParse(arNewSucc, out newSuccNo);
                    newSuccessorSlNos.Add(newSuccNo);
                }
                // An old serial number missing from the new set counts as a removed link. The test
                // uses only the number, so changing "4FS" to "4SS+2" keeps link 4 rather than
                // removing it. An empty old list gives one entry numbered 0, which counts as
                // removed unless some new entry also parses to 0.
                for (int i = 0; i < oldSuccessors.Length; i++)
                {
                    var oldSuccessor = System.Text.RegularExpressions.Regex.Match(oldSuccessors[i].Split('+', '-')[0], @"\d+").Value.Trim().ToUpper();
                    int slNo = 0;
                    int.TryParse(oldSuccessor, out slNo);
                    if (!newSuccessorSlNos.Contains(slNo))
                    {
                        removedSuccessorSlNos.Add(slNo);
                    }
                }
                if (arNewSuccessors != null && arNewSuccessors.Length > 0)
                {
                    for (int i = 0; i < arNewSuccessors.Length; i++)
                    {
                        // The end-day flag and the buffer are reset for each entry, because a
                        // previous entry's suffix or text must not leak into this one.
                        isEndSuccessor = false;
                        successorPlusAdjustment = string.Empty;
                        // The entry is trimmed here and then compared as whole text against the
                        // trimmed old entries.
                        arNewSuccessors[i] = arNewSuccessors[i].Trim();
                        // An entry whose text is identical to an old one means the link is
                        // unchanged, so the linked task is left alone.
                        if (oldSuccessors.Contains(arNewSuccessors[i]))
                        {
                            // Removes every copy of this entry and steps i back, so the entry that
                            // slid into slot i is checked next. ToArray runs fully before the
                            // assignment, so the lambda still reads the original array while
                            // filtering.
                            arNewSuccessors = arNewSuccessors.Where(x => x != arNewSuccessors[i]).ToArray();
                            i--;

                        }

                        else if (string.IsNullOrWhiteSpace(arNewSuccessors[i]))
                        {

                            // A blank new entry (an empty new value or a stray comma) starts a
                            // sweep over the old successors. The sweep removes this task from the
                            // Predecessors of each old successor whose number is in the removed
                            // set.
                            for (int k = 0; k < oldSuccessors.Length; k++)
                            {
                                successorPlusAdjustment = string.Empty;

                                var oldSuccessor = System.Text.RegularExpressions.Regex.Match(oldSuccessors[k].Split('+', '-')[0], @"\d+").Value.Trim().ToUpper();
                                int successorSlNo = 0;
                                int.TryParse(oldSuccessor, out successorSlNo);
                                // FirstOrDefault returns the first task with that SLNO, and a task
                                // with TaskId 0 is handled as if none were found.
                                ScheduleTaskDetails successorTask = scheduleTaskList.Where(x => successorSlNo == x.SLNO).FirstOrDefault();
                                if (successorTask != null && successorTask.TaskId != 0 && removedSuccessorSlNos.Contains(successorSlNo))
                                {
                                    int successorTaskId = successorTask.TaskId;
                                    string oldPredecessor = successorTask.Predecessors;
                                    if (oldPredecessor != null && oldPredecessor != "")
                                    {
                                        string[] predecessors = oldPredecessor.Split(',');

                                        if (predecessors != null && predecessors.Length > 0)
                                        {


                                            for (int j = 0; j < predecessors.Length; j++)
                                            {
                                                var currentPredecessor = System.Text.RegularExpressions.Regex.Match(predecessors[j].Split('+', '-')[0], @"\d+").Value.Trim().ToUpper();
                                                int predecessorSlNo = 0;
                                                int.TryParse(currentPredecessor, out predecessorSlNo);
                                                // The entry that points back to this task is
                                                // dropped. Every other entry is kept exactly as
                                                // written and joined with a bare ",".
                                                if (predecessorSlNo == scheduleTask.SLNO)
                                                    successorPlusAdjustment += string.Empty;
                                                else
                                                {
                                                    if (!string.IsNullOrWhiteSpace(successorPlusAdjustment))
                                                        successorPlusAdjustment += ",";
                                                    successorPlusAdjustment += predecessors[j];
                                                }

                                            }

                                        }
                                    }
                                    int successorId = successorTask.TaskId;
                                    // A record is added only when the string really changed. The
                                    // assignment still happens, so the final pass compares against
                                    // the already cleaned value and adds no second record for the
                                    // same task.
                                    if (successorTask.Predecessors != successorPlusAdjustment)
                                    {
                                       lstTaskToUpdate.Add(new TaskToUpdate { FieldName = "Predecessors", TaskId = successorId, OldValue = successorTask.Predecessors, NewValue = successorPlusAdjustment });
                                    }

                                    successorTask.Predecessors=successorPlusAdjustment;
                                }

                            }
                        }
                        else
                        {


                            // Splits the entry at each '+' or '-'. For example, "7SS-2" gives
                            // "7SS" and "2"; only the first two parts are read below.
                            string[] successorDetails = arNewSuccessors[i].Split('+', '-');


                            // Any entry containing "ed" in any letter case is marked as an end-day
                            // offset. That marker makes the rebuilt token end in "ed" instead of
                            // "d".
                            if (arNewSuccessors[i].ToLower().Contains("ed") || arNewSuccessors[i].ToLower().Contains("eday"))
                                isEndSuccessor = true;

                            // The successor's serial number is the first run of digits in the part
                            // before the sign.
                            string slNoWithAlphabets = System.Text.RegularExpressions.Regex.Match(successorDetails[0], @"\d+").Value.Trim();
                            int successorSlNo = 0;
                            int.TryParse(slNoWithAlphabets, out successorSlNo);
                            // The relationship is the first run of non-digits in that part,
                            // trimmed. "7SS" gives "SS", while "7" has none and falls back to
                            // "FS".
                            string relationship = System.Text.RegularExpressions.Regex.Match(successorDetails[0].Trim(), @"\D+").Value.Trim();
                            if (relationship == null || relationship == "")
                                relationship = "FS";
                            string adjustment = "0";
                            int adjustMentDays = 0;
                            // Only the digits after the first sign are kept as adjustment; the
                            // sign comes from whether the whole entry contains '-'. So "7SS-2"
                            // gives adjustment "2" and adjustMentDays -2. With no second part,
                            // adjustment stays "0" and the days stay 0.
                            if (successorDetails.Length > 1 && successorDetails[1] != null && successorDetails[1] != "")
                            {
                                adjustment = System.Text.RegularExpressions.Regex.Match(successorDetails[1], @"\d+").Value.Trim();
                                int.TryParse(adjustment, out adjustMentDays);
                                if (arNewSuccessors[i].Contains("-"))
                                {
                                    adjustMentDays = 0 - adjustMentDays;
                                }
                            }
                            // The successor named by this entry must exist with a nonzero TaskId,
                            // or the entry changes nothing.
                            ScheduleTaskDetails successorTask = scheduleTaskList.Where(x => successorSlNo == x.SLNO).FirstOrDefault();
                            if (successorTask != null && successorTask.TaskId != 0)
                            {
                                int successorTaskId = successorTask.TaskId;
                                string oldPredecessor = successorTask.Predecessors;
                                if (oldPredecessor != null && oldPredecessor != "")
                                {
                                    string[] predecessors = oldPredecessor.Split(',');

                                    if (predecessors != null && predecessors.Length > 0)
                                    {
                                        // Records whether an existing back-link to this task was
                                        // rewritten in place. If none was, the new token is added
                                        // at the end of the list.
                                        bool changedExistingPredecessor = false;
                                        for (int j = 0; j < predecessors.Length; j++)
                                        {
                                            var currentPredecessor = System.Text.RegularExpressions.Regex.Match(predecessors[j].Split('+', '-')[0], @"\d+").Value.Trim().ToUpper();
                                            int predecessorSlNo = 0;
                                            int.TryParse(currentPredecessor, out predecessorSlNo);
                                            // The matching entry is replaced by a token made of
                                            // this task's SLNO, the upper-cased relationship, the
                                            // sign, the adjustment digits and the suffix. For
                                            // example, with SLNO 5, the entry "7SS-2" and
                                            // successor 7 holding "3, 5FS+0d", the result is "3,
                                            // 5SS-2d".
                                            if (predecessorSlNo == scheduleTask.SLNO)
                                            {
                                                changedExistingPredecessor = true;
                                                successorPlusAdjustment += (!string.IsNullOrWhiteSpace(successorPlusAdjustment) ? ", " : "") + scheduleTask.SLNO.ToString() + relationship.ToUpper() + (adjustMentDays >= 0 ? "+" : "-") + adjustment + (isEndSuccessor ? "ed" : "d");
                                            }

                                            else
                                            {
                                                // Every other entry is trimmed and joined with ", ".
                                                // A task whose original list used bare commas can
                                                // therefore get a different string, and an update
                                                // record, even when its own links are unchanged.
                                                successorPlusAdjustment = successorPlusAdjustment + (!string.IsNullOrWhiteSpace(successorPlusAdjustment) ? ", " : "") + predecessors[j].Trim();
                                            }
                                        }
                                        if (!changedExistingPredecessor)
                                        {
                                            successorPlusAdjustment = successorPlusAdjustment + (!string.IsNullOrWhiteSpace(successorPlusAdjustment) ? ", " : "") + scheduleTask.SLNO.ToString() + relationship.ToUpper() + (adjustMentDays >= 0 ? "+" : "-") + adjustment + (isEndSuccessor ? "ed" : "d");
                                        }
                                    }

                                    else
                                    {
                                        successorPlusAdjustment = successorPlusAdjustment + (!string.IsNullOrWhiteSpace(successorPlusAdjustment) ? ", " : "") + scheduleTask.SLNO.ToString() + relationship.ToUpper() + (adjustMentDays >= 0 ? "+" : "-") + adjustment + (isEndSuccessor ? "ed" : "d");
                                    }

                                }
                                else
                                {
                                    // When the successor has no predecessors yet, the new token
                                    // becomes the whole string.
                                    successorPlusAdjustment = successorPlusAdjustment + (!string.IsNullOrWhiteSpace(successorPlusAdjustment) ? ", " : "") + scheduleTask.SLNO.ToString() + relationship.ToUpper() + (adjustMentDays >= 0 ? "+" : "-") + adjustment + (isEndSuccessor ? "ed" : "d");
                                }


                                int successorId = successorTask.TaskId;
                                // An update is recorded only when the text differs. The assignment
                                // keeps the in-memory task in step with that record.
                                if (successorTask.Predecessors != successorPlusAdjustment)
                                {
                                    lstTaskToUpdate.Add(new TaskToUpdate { FieldName = "Predecessors", TaskId = successorId, OldValue = successorTask.Predecessors, NewValue = successorPlusAdjustment });
                                }
                                successorTask.Predecessors = successorPlusAdjustment;
                            }
                        }
                    }
                }
                // Final pass: each task whose link was removed loses its back-reference to this
                // task, even when no blank entry started the sweep. A task the sweep already
                // cleaned comes out identical here, so no second record is added.
                if (removedSuccessorSlNos != null && removedSuccessorSlNos.Count > 0)
                {
                    for (int i = 0; i < removedSuccessorSlNos.Count; i++)
                    {
                        // The buffer is cleared for each removed task, because it is rebuilt from
                        // that task's own Predecessors.
                        successorPlusAdjustment = string.Empty;
                        ScheduleTaskDetails successorTask = scheduleTaskList.Where(x => removedSuccessorSlNos[i] == x.SLNO).FirstOrDefault();
                        if (successorTask != null && successorTask.TaskId != 0)
                        {
                            int successorTaskId = successorTask.TaskId;
                            string oldPredecessor = successorTask.Predecessors;
                            // When Predecessors is null, the empty result differs from it, so a
                            // null-to-empty update is recorded and the field becomes "".
                            if (oldPredecessor != null && oldPredecessor != "")
                            {
                                string[] predecessors = oldPredecessor.Split(',');

                                if (predecessors != null && predecessors.Length > 0)
                                {
                                    for (int j = 0; j < predecessors.Length; j++)
                                    {
                                        var currentPredecessor = System.Text.RegularExpressions.Regex.Match(predecessors[j].Split('+', '-')[0], @"\d+").Value.Trim().ToUpper();
                                        int predecessorSlNo = 0;
                                        int.TryParse(currentPredecessor, out predecessorSlNo);
                                        // Entries that point to other tasks are kept as written
                                        // and joined with a bare ",", the same format the sweep
                                        // uses.
                                        if (predecessorSlNo != scheduleTask.SLNO)
                                        {
                                            successorPlusAdjustment = successorPlusAdjustment + (!string.IsNullOrWhiteSpace(successorPlusAdjustment) ? "," : "") + predecessors[j];
                                        }
                                    }
                                }
                            }
                            int successorId = successorTask.TaskId;
                            if (successorTask.Predecessors != successorPlusAdjustment)
                            {
                                lstTaskToUpdate.Add(new TaskToUpdate { FieldName = "Predecessors", TaskId = successorId, OldValue = successorTask.Predecessors, NewValue = successorPlusAdjustment });
                            }
                            successorTask.Predecessors = successorPlusAdjustment;
                        }

                    }
                }
            }
            finally
            {
                // Sends End whether the method returns normally or throws; the reference is then
                // dropped.
                oBusinessLogicDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oBusinessLogicDiagnostics = null;
            }
            // Records appear in the order the edits happened. A task can appear more than once if
            // several new entries name the same serial number with different text.
            return lstTaskToUpdate;
        }


        /// <summary>
        /// This function changes the successor list of all changed predecessors when manual changes are made to predecessors
        /// </summary>
        /// <param name="scheduleTask">The task for which the changes have been made</param>
        /// <param name="newValue">New Predecessor Value</param>
        /// <param name="oldValue">Old Predecessor Value</param>
        /// <param name="scheduleTaskList">List of all the tasks in the linked schedule</param>
        /// <returns>List of Tasks that needs to be updated in the database</returns>
        public List<TaskToUpdate> ChangeSuccessorOfChangedPredecessor(ScheduleTaskDetails scheduleTask, string newValue, string oldValue, int WBSId, ref List<ScheduleTaskDetails> scheduleTaskList)
        {
            // Does the same as the successor method with the roles swapped: entries name
            // predecessors of scheduleTask, and the field rewritten on each linked task is
            // Successors.
            CDiagnostics oBusinessLogicDiagnostics = new(ref moBaton);
            List<TaskToUpdate> lstTaskToUpdate = new();
            string predecessorPlusAdjustment = string.Empty;
            string[] arNewPredecessors = newValue.Split(',');
            // oldValue is split without the null check used in the successor method, so a null
            // oldValue throws here, outside the try, and no Start is sent.
            string[] oldPredecessors = oldValue.Split(',');
            bool isEndPredecessor = false;
            try
            {
                oBusinessLogicDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Old entries are trimmed so the exact-text check in the main loop ignores spaces
                // after commas.
                if (oldPredecessors != null && oldPredecessors.Length > 0)
                {
                    for (int i = 0; i < oldPredecessors.Length; i++)
                    {
                        oldPredecessors[i] = oldPredecessors[i].Trim();
                    }
                }

                List<int> newPredecessorSlNos = new List<int>();
                List<int> removedPredecessorSlNos = new List<int>();
                // Serial numbers are parsed the same way as in the successor method: the first
                // digits before any '+' or '-', or 0 if there are none.
                for (int i = 0; i < arNewPredecessors.Length; i++)
                {
                    int.TryParse(System.Text.RegularExpressions.Regex.Match(arNewPredecessors[i].Split('+', '-')[0], @"\d+").Value, out int newPredNo);
                    newPredecessorSlNos.Add(newPredNo);
                }
                // A removed predecessor is an old serial number that no new entry carries; as
                // before, a change of relationship or offset alone does not count as removal.
                for (int i = 0; i < oldPredecessors.Length; i++)
                {
                    int.TryParse(System.Text.RegularExpressions.Regex.Match(oldPredecessors[i].Split('+', '-')[0], @"\d+").Value, out int oldPredNo);
                    if (!newPredecessorSlNos.Contains(oldPredNo))
                        removedPredecessorSlNos.Add(oldPredNo);
                }
                if (arNewPredecessors != null && arNewPredecessors.Length > 0)
                {
                    for (int i = 0; i < arNewPredecessors.Length; i++)
                    {
                        isEndPredecessor = false;
                        predecessorPlusAdjustment = string.Empty;
                        arNewPredecessors[i] = arNewPredecessors[i].Trim();
                        // An unchanged entry is removed from the array, and i steps back so the
                        // next entry, now at slot i, is not skipped.
                        if (oldPredecessors.Contains(arNewPredecessors[i]))
                        {
                            arNewPredecessors = arNewPredecessors.Where(x => x != arNewPredecessors[i]).ToArray();
                            i--;

                        }
                        else if (string.IsNullOrWhiteSpace(arNewPredecessors[i]))
                        {

                            // A blank new entry starts a sweep that removes this task from the
                            // Successors of each old predecessor whose number is in the removed
                            // set.
                            for (int k = 0; k < oldPredecessors.Length; k++)
                            {
                                predecessorPlusAdjustment = string.Empty;

                                var oldPredecessor = System.Text.RegularExpressions.Regex.Match(oldPredecessors[k].Split('+', '-')[0], @"\d+").Value.Trim().ToUpper();
                                int predecessorSlNo = 0;
                                int.TryParse(oldPredecessor, out predecessorSlNo);
                                ScheduleTaskDetails predecessorTask = scheduleTaskList.Where(x => predecessorSlNo == x.SLNO).FirstOrDefault();
                                if (predecessorTask != null && predecessorTask.TaskId != 0 && removedPredecessorSlNos.Contains(predecessorSlNo))
                                {
                                    int predecessorTaskId = predecessorTask.TaskId;
                                    string oldSuccessor = predecessorTask.Successors;
                                    if (oldSuccessor != null && oldSuccessor != "")
                                    {
                                        string[] successors = oldSuccessor.Split(',');

                                        if (successors != null && successors.Length > 0)
                                        {


                                            for (int j = 0; j < successors.Length; j++)
                                            {
                                                var currentSuccessor = System.Text.RegularExpressions.Regex.Match(successors[j].Split('+', '-')[0], @"\d+").Value.Trim().ToUpper();
                                                // From here on the variable holds the serial number
                                                // of each entry in the predecessor's Successors
                                                // list.
                                                predecessorSlNo = 0;
                                                int.TryParse(currentSuccessor, out predecessorSlNo);
                                                if (predecessorSlNo == scheduleTask.SLNO)
                                                    predecessorPlusAdjustment += string.Empty;
                                                else
                                                {
                                                    if (!string.IsNullOrWhiteSpace(predecessorPlusAdjustment))
                                                        predecessorPlusAdjustment += ",";
                                                    // Entries that point to other tasks are kept as
                                                    // written and joined with a bare ",".
                                                    predecessorPlusAdjustment += successors[j];
                                                }

                                            }

                                        }
                                    }
                                    int predecessorId = predecessorTask.TaskId;
                                    // A record is added only for a real change, and the assignment
                                    // after it lets the final pass see the cleaned string.
                                    if (predecessorTask.Successors != predecessorPlusAdjustment)
                                    {
                                        lstTaskToUpdate.Add(new TaskToUpdate { FieldName = "Successors", TaskId = predecessorId, OldValue = predecessorTask.Successors, NewValue = predecessorPlusAdjustment });
                                    }

                                    predecessorTask.Successors=predecessorPlusAdjustment;
                                }

                            }
                        }
                        else
                        {


                            // The token rules are the same as in the successor method. "4FF+1ed"
                            // sets the end flag, relationship FF and adjustment 1, so with SLNO 9,
                            // task 4 gets "9FF+1ed".
                            string[] predecessorDetails = arNewPredecessors[i].Split('+', '-');

                            if (arNewPredecessors[i].ToLower().Contains("ed") || arNewPredecessors[i].ToLower().Contains("eday"))
                                isEndPredecessor = true;
                            string slNoWithAlphabets = System.Text.RegularExpressions.Regex.Match(predecessorDetails[0], @"\d+").Value.Trim();
                            int predecessorSlNo = 0;
                            int.TryParse(slNoWithAlphabets, out predecessorSlNo);
                            string relationship = System.Text.RegularExpressions.Regex.Match(predecessorDetails[0].Trim(), @"\D+").Value.Trim();
                            if (relationship == null || relationship == "")
                                relationship = "FS";
                            string adjustment = "0";
                            int adjustMentDays = 0;
                            if (predecessorDetails.Length > 1 && predecessorDetails[1] != null && predecessorDetails[1] != "")
                            {
                                adjustment = System.Text.RegularExpressions.Regex.Match(predecessorDetails[1], @"\d+").Value.Trim();
                                int.TryParse(adjustment, out adjustMentDays);
                                if (arNewPredecessors[i].Contains("-"))
                                {
                                    adjustMentDays = 0 - adjustMentDays;
                                }
                            }
                            ScheduleTaskDetails predecessorTask = scheduleTaskList.Where(x => predecessorSlNo == x.SLNO).FirstOrDefault();
                            if (predecessorTask != null && predecessorTask.TaskId != 0)
                            {
                                int predecessorTaskId = predecessorTask.TaskId;
                                string oldSuccessor = predecessorTask.Successors;
                                if (oldSuccessor != null && oldSuccessor != "")
                                {
                                    string[] successors = oldSuccessor.Split(',');

                                    if (successors != null && successors.Length > 0)
                                    {
                                        // Records whether an existing entry for this task was
                                        // replaced; if none was, the new token is added at the
                                        // end.
                                        bool changedExistingSucessor = false;
                                        for (int j = 0; j < successors.Length; j++)
                                        {
                                            var currentSuccessor = System.Text.RegularExpressions.Regex.Match(successors[j].Split('+', '-')[0], @"\d+").Value.Trim().ToUpper();
                                            int successorSlNo = 0;
                                            int.TryParse(currentSuccessor, out successorSlNo);
                                            if (successorSlNo == scheduleTask.SLNO)
                                            {
                                                changedExistingSucessor = true;
                                                // Replaces the back-link in place, keeping its
                                                // position among the other successors.
                                                predecessorPlusAdjustment += (!string.IsNullOrWhiteSpace(predecessorPlusAdjustment) ? ", " : "") + scheduleTask.SLNO.ToString() + relationship.ToUpper() + (adjustMentDays >= 0 ? "+" : "-") + adjustment + (isEndPredecessor ? "ed" : "d");
                                            }

                                            else
                                            {
                                                // Other successors are trimmed and joined with ", ",
                                                // so spacing may change even for links that were not
                                                // touched.
                                                predecessorPlusAdjustment = predecessorPlusAdjustment + (!string.IsNullOrWhiteSpace(predecessorPlusAdjustment) ? ", " : "") + successors[j].Trim();

                                            }
                                        }
                                        if (!changedExistingSucessor)
                                        {
                                            predecessorPlusAdjustment = predecessorPlusAdjustment + (!string.IsNullOrWhiteSpace(predecessorPlusAdjustment) ? ", " : "") + scheduleTask.SLNO.ToString() + relationship.ToUpper() + (adjustMentDays >= 0 ? "+" : "-") + adjustment + (isEndPredecessor ? "ed" : "d");
                                        }
                                    }

                                    else
                                    {
                                        predecessorPlusAdjustment = predecessorPlusAdjustment + (!string.IsNullOrWhiteSpace(predecessorPlusAdjustment) ? ", " : "") + scheduleTask.SLNO.ToString() + relationship.ToUpper() + (adjustMentDays >= 0 ? "+" : "-") + adjustment + (isEndPredecessor ? "ed" : "d");
                                    }

                                }
                                else
                                {
                                    // A predecessor with no successors yet gets the new token as
                                    // its whole Successors string.
                                    predecessorPlusAdjustment = predecessorPlusAdjustment + (!string.IsNullOrWhiteSpace(predecessorPlusAdjustment) ? ", " : "") + scheduleTask.SLNO.ToString() + relationship.ToUpper() + (adjustMentDays >= 0 ? "+" : "-") + adjustment + (isEndPredecessor ? "ed" : "d");
                                }


                                int predecessorId = predecessorTask.TaskId;
                                // The record stores both strings, so the caller can tell the
                                // previous Successors text from the new one.
                                if (predecessorTask.Successors != predecessorPlusAdjustment)
                                {
                                    lstTaskToUpdate.Add(new TaskToUpdate { FieldName = "Successors", TaskId = predecessorId, OldValue = predecessorTask.Successors, NewValue = predecessorPlusAdjustment });
                                }
                                predecessorTask.Successors = predecessorPlusAdjustment;
                            }
                        }
                    }
                }
                // Final pass over removed predecessors. Only tasks with non-empty Successors are
                // changed, so, unlike the successor method, no null-to-empty record is produced
                // here.
                for (int i = 0; i < removedPredecessorSlNos.Count; i++)
                {
                    predecessorPlusAdjustment = string.Empty;
                    ScheduleTaskDetails predecessorTask = scheduleTaskList.Where(x => removedPredecessorSlNos[i] == x.SLNO).FirstOrDefault();
                    if (predecessorTask != null && predecessorTask.TaskId != 0 && !string.IsNullOrEmpty(predecessorTask.Successors))
                    {
                        foreach (string successor in predecessorTask.Successors.Split(','))
                        {
                            // Each successor is parsed without trimming; int.TryParse accepts the
                            // digits-only match, so a leading space in the entry does not matter.
                            int.TryParse(System.Text.RegularExpressions.Regex.Match(successor.Split('+', '-')[0], @"\d+").Value, out int successorSlNo);
                            if (successorSlNo != scheduleTask.SLNO)
                                predecessorPlusAdjustment += (!string.IsNullOrWhiteSpace(predecessorPlusAdjustment) ? "," : "") + successor;
                        }
                        if (predecessorTask.Successors != predecessorPlusAdjustment)
                            lstTaskToUpdate.Add(new TaskToUpdate { FieldName = "Successors", TaskId = predecessorTask.TaskId, OldValue = predecessorTask.Successors, NewValue = predecessorPlusAdjustment });
                        predecessorTask.Successors = predecessorPlusAdjustment;
                    }
                }
            }
            finally
            {
                oBusinessLogicDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oBusinessLogicDiagnostics = null;
            }
            // The list holds only Successors records, one per change made, in the order the
            // changes happened.
            return lstTaskToUpdate;
        }

        /// <summary>
        /// This function parses the any string into a proper Date time format if a proper DateTime can be extracted. Otherwise it returns minimum possible value of datetime.
        /// </summary>
        /// <param name="sDateTime">The string which can be a DateTime</param>
        /// <returns>An Appropriate DateTime value. If none found, datetime.minvalue is returned</returns>
        public DateTime ConvertToDateTime(string sDateTime)
        {
            // Diagnosis Start and End bracket the parse attempts, as in the linking methods.
            CDiagnostics oBusinessLogicDiagnostics = new(ref moBaton);
            // MinValue is the failure marker throughout: every parse attempt that fails leaves
            // this value.
            DateTime dFinalDate = DateTime.MinValue;
            // The format list is rebuilt on every call. Its order matters, because the first
            // format that gives a value other than MinValue wins.
            List<string> lstFormats = new List<string>();
            try
            {
                oBusinessLogicDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Day-first numeric patterns use '-' separators and month-first ones use '/', so
                // the separator decides which reading an exact match takes.
                lstFormats.Add("dd-MM-yyyy HH:mm:ss");
                lstFormats.Add("dd-M-yyyy HH:mm:ss");
                lstFormats.Add("dd-MM-yy HH:mm:ss");
                lstFormats.Add("dd-M-yy HH:mm:ss");
                lstFormats.Add("dddd, dd MMMM yyyy");
                lstFormats.Add("ddd dd-MM-yyyy HH:mm");
                lstFormats.Add("ddd dd-MM-yy HH:mm");
                lstFormats.Add("dddd, dd MMMM yyyy HH:mm:ss");
                lstFormats.Add("MM/dd/yyyy HH:mm");
                lstFormats.Add("MM/dd/yyyy hh:mm tt");
                lstFormats.Add("MM/dd/yyyy H:mm");
                lstFormats.Add("MM/dd/yyyy h:mm tt");
                lstFormats.Add("MM/dd/yyyy HH:mm:ss");
                // For patterns without a year or without a date, the parser fills in the gap:
                // time-only input gets the current date, and "MMMM dd" gets the current year.
                lstFormats.Add("MMMM dd");
                lstFormats.Add(@"yyyy’-‘MM’-‘dd’T’HH’:’mm’:’ss.fffffffK");
                lstFormats.Add(@"ddd, dd MMM yyy HH’:’mm’:’ss ‘GMT");
                lstFormats.Add(@"yyyy’-‘MM’-‘dd’T’HH’:’mm’:’ss");
                lstFormats.Add(@"HH:mm");
                lstFormats.Add(@"hh:mm tt");
                lstFormats.Add(@"H:mm");
                lstFormats.Add(@"h:mm tt");
                lstFormats.Add(@"HH:mm:ss");
                lstFormats.Add(@"yyyy MMMM");

                // First tries general parsing with the current culture. A failure, including null
                // input, leaves dFinalDate at MinValue without throwing.
                DateTime.TryParse(sDateTime, out dFinalDate);
                // Because MinValue also means failure, an input that really parses to MinValue
                // still falls through to the format list.
                if (dFinalDate == DateTime.MinValue)
                {
                    foreach (string sFormat in lstFormats)
                    {
                        try
                        {
                            // A null provider means the current culture's formatting rules.
                            // DateTimeStyles.None allows no leading or trailing whitespace, so the
                            // input must match the pattern exactly.
                            DateTime.TryParseExact(sDateTime, sFormat, null, System.Globalization.DateTimeStyles.None, out dFinalDate);
                            // TryParseExact sets MinValue when it fails, so any other value means
                            // this format matched and the search stops.
                            if (dFinalDate != DateTime.MinValue)
                            {
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception from one format counts as a miss: the result is reset
                            // and the next format is tried.
                            dFinalDate = DateTime.MinValue;
                            continue;
                        }
                    }
                }
            }
            finally
            {
                // End is sent in the finally so that every Start has a matching End.
                oBusinessLogicDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oBusinessLogicDiagnostics = null;
            }
            // Returns the parsed value, or MinValue when neither general parsing nor any listed
            // format matched; callers must check for MinValue.
            return dFinalDate;
        }
    }
}
