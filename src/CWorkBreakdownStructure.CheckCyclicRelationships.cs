/*
 * Checks whether a proposed predecessor list for a schedule task would create a dependency cycle,
 * and separately loads a WBS task list through a templated SQL command. CheckCyclicRelationships
 * turns predecessor strings into task serial numbers and records dependency pairs in a local edge
 * list, seeded with the task's own self-pair. It then walks outward through each predecessor's own
 * predecessors, extending the pairs transitively, and stops at the first pair whose reverse is
 * already recorded. At every level the predecessor text of the parents returned by GetTaskParents
 * is merged in, so inherited links count as well. GetSmartScheduledTaskList reads the WBS id from
 * the request properties, turns any filter criteria into an extra AND clause and runs query
 * template 395.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using WorkBreakdownStructure = Wrench_DataContract.WorkBreakdownStructure;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {  
        /// <summary>
        /// Checks for cyclic relationship between child and its new proposed predecessors
        /// </summary>
        public bool CheckCyclicRelationships(string newPrecedessor, WorkBreakdownStructure.ScheduleTaskDetails scheduleTask, List<WorkBreakdownStructure.ScheduleTaskDetails> completeTasks, ref string exception)
        {
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            // Start time for the two-minute limit that is checked after each task in the
            // predecessor walk below.
            DateTime startingTime = DateTime.Now;
            bool cyclicRelationship = false;
            // A pair (a, b) means a depends on b, directly or through the walk; parents are
            // entered as (parent, task). A cycle is reported when a pair is about to be added
            // whose reverse already exists.
            List<Tuple<int, int>> edges = new List<Tuple<int, int>>();
            List<WorkBreakdownStructure.ScheduleTaskDetails> predecessorTasks = new List<WorkBreakdownStructure.ScheduleTaskDetails>();
            // The self-pair lets a task that names itself trip the reverse-pair check: for task 5
            // with new text "5", pair (5, 5) already exists and message 657 is returned.
            edges.Add(new Tuple<int, int>(scheduleTask.SLNO, scheduleTask.SLNO));
            string predecessors = scheduleTask.Predecessors;
            // Serial numbers already on the task, plus those inherited from its parents; used only
            // to decide whether the proposed text adds anything new.
            List<int> predecessorSlNos = new List<int>();
            try
            {

                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicBegin);

                if (!string.IsNullOrWhiteSpace(predecessors))
                {
                    if(GetTaskParents(scheduleTask.ParentTaskId,completeTasks).Where(x=>!string.IsNullOrWhiteSpace(x.Predecessors)).Count() > 0)
                    {
                        if(!string.IsNullOrWhiteSpace(predecessors))
                        {
                            predecessors += ",";
                        }
                        // The parents' predecessor strings are appended after the task's own with
                        // commas, so they are parsed as if the task listed them itself.
                        predecessors += string.Join(", ", GetTaskParents(scheduleTask.ParentTaskId, completeTasks).Where(x => !string.IsNullOrWhiteSpace(x.Predecessors)).Select(x => x.Predecessors));
                    }

                    string[] predecessorsSlNoArray = predecessors.Split(',');

                    if (predecessorsSlNoArray != null && predecessorsSlNoArray.Length > 0)
                    {
                        for (int slNoCounter = 0; slNoCounter < predecessorsSlNoArray.Length; slNoCounter++)
                        {
                            // Each comma-separated piece is cut at its first '+' or '-', dropping
                            // any lag, and the first run of digits is kept: " 12FS+2d" gives "12"
                            // and then 12. A piece with no digits gives an empty string, TryParse
                            // fails and the value is 0.
                            string strPredecessorSlNo = System.Text.RegularExpressions.Regex.Match(predecessorsSlNoArray[slNoCounter].Split(new[] { '+', '-' })[0], @"\d+").Value.Trim().ToUpper();
                            int predecessorsSlNo = 0;
                            Int32.TryParse(strPredecessorSlNo, out predecessorsSlNo);
                            predecessorSlNos.Add(predecessorsSlNo);
                        }
                    }
                }

                // With no proposed text, no edges are added and the walk below has nothing queued,
                // so the result is false.
                if (!string.IsNullOrWhiteSpace(newPrecedessor))
                {
                    if (GetTaskParents(scheduleTask.ParentTaskId, completeTasks).Count() > 0)
                    {
                        // Each parent gets a pair (parent, task), so proposing one of the task's
                        // own parents as predecessor is caught by the reverse-pair check below.
                        foreach (WorkBreakdownStructure.ScheduleTaskDetails parentTask in GetTaskParents(scheduleTask.ParentTaskId, completeTasks))
                        {
                            if (!edges.Any(c => c.Item1 == parentTask.SLNO && c.Item2 == scheduleTask.SLNO))
                            {
                                edges.Add(new Tuple<int, int>(parentTask.SLNO, scheduleTask.SLNO));
                            }
                        }
                    }

                    // The proposed text gets the same inherited part as the existing text, so
                    // inherited numbers appear in both lists and are not counted as new.
                    if (GetTaskParents(scheduleTask.ParentTaskId, completeTasks).Where(x => !string.IsNullOrWhiteSpace(x.Predecessors)).Count() > 0)
                    {
                        if (!string.IsNullOrWhiteSpace(newPrecedessor))
                        {
                            newPrecedessor += ",";
                        }
                        newPrecedessor += string.Join(", ", GetTaskParents(scheduleTask.ParentTaskId, completeTasks).Where(x => !string.IsNullOrWhiteSpace(x.Predecessors)).Select(x => x.Predecessors));
                    }

                    string[] newPredecessorsSlNoArray = newPrecedessor.Split(',');

                    if (newPredecessorsSlNoArray != null && newPredecessorsSlNoArray.Length > 0)
                    {
                        int IncorrectPredecessorCounter = 0;
                        for (int slNoCounter = 0; slNoCounter < newPredecessorsSlNoArray.Length; slNoCounter++)
                        {
                            string strPredecessorSlNo = System.Text.RegularExpressions.Regex.Match(newPredecessorsSlNoArray[slNoCounter].Split(new[] { '+', '-' })[0], @"\d+").Value.Trim().ToUpper();
                            int predecessorsSlNo = 0;
                            Int32.TryParse(strPredecessorSlNo, out predecessorsSlNo);
                            // Every number must match an SLNO in completeTasks, or message 656 is
                            // set and true is returned. An empty piece, as after a trailing comma,
                            // parses to 0 and passes only if some task has SLNO 0.
                            if (!completeTasks.Any(x => x.SLNO == predecessorsSlNo))
                            {
                                exception = CMsgManager.GetMessage(CEnumerator.Modules.WBS, 656);
                                cyclicRelationship = true;
                                return cyclicRelationship;
                            }

                            // Flags that at least one proposed number is not in the existing list.
                            if (!(predecessorSlNos.Contains(predecessorsSlNo)))
                            {
                                IncorrectPredecessorCounter = 1;
                            }
                        }

                        // If every proposed number is already among the existing ones, no new link
                        // is introduced and false is returned without walking the graph; existing
                        // "3,4" with proposed "4" stops here.
                        if (IncorrectPredecessorCounter == 0)
                            return cyclicRelationship;

                        for (int slNoCounter = 0; slNoCounter < newPredecessorsSlNoArray.Length; slNoCounter++)
                        {
                            string strPredecessorSlNo = System.Text.RegularExpressions.Regex.Match(newPredecessorsSlNoArray[slNoCounter].Split(new[] { '+', '-' })[0], @"\d+").Value.Trim().ToUpper();
                            int predecessorsSlNo = 0;
                            Int32.TryParse(strPredecessorSlNo, out predecessorsSlNo);
                            List<string> exParam = null;
                            // Zeros from unparsed pieces are skipped.
                            if (predecessorsSlNo > 0)
                            {
                                // Proposing a parent or the task itself finds its reverse pair
                                // here and returns 657 with that number.
                                if (!edges.Any(c => c.Item1 == predecessorsSlNo && c.Item2 == scheduleTask.SLNO))
                                {
                                    if (!edges.Any(c => c.Item1 == scheduleTask.SLNO && c.Item2 == predecessorsSlNo))
                                    {
                                        // Pair (task, predecessor) records the new dependency, and
                                        // the predecessor task is queued so its own predecessors
                                        // are walked next.
                                        edges.Add(new Tuple<int, int>(scheduleTask.SLNO, predecessorsSlNo));
                                    }
                                    if (completeTasks.Where(x => x.SLNO == predecessorsSlNo).Count() > 0)
                                    {
                                        WorkBreakdownStructure.ScheduleTaskDetails incompleteTask = completeTasks.Where(x => x.SLNO == predecessorsSlNo).FirstOrDefault();
                                        predecessorTasks.Add(incompleteTask);
                                    }
                                }
                                else
                                {
                                    exParam = new List<string>();
                                    exParam.Add(predecessorsSlNo.ToString());
                                    exception = CMsgManager.GetMessage(CEnumerator.Modules.WBS, 657, exParam);
                                    cyclicRelationship = true;
                                    return cyclicRelationship;
                                }

                            }

                        }
                    }
                }

                // predecessorTasks grows while this loop runs, so it acts as a queue: each
                // processed task queues its predecessors until none are left or a cycle is found.
                // No visited set is kept, so a task reached by several routes is processed again.
                for (int predecessorCounter = 0; predecessorCounter < predecessorTasks.Count; predecessorCounter++)
                {
                    string parentPredecessor = string.Empty;
                    if(!string.IsNullOrWhiteSpace(predecessorTasks[predecessorCounter].Predecessors))
                    {
                        parentPredecessor = predecessorTasks[predecessorCounter].Predecessors;
                    }
                    // The current task's parents' predecessors are merged in here just as for the
                    // starting task.
                    if (GetTaskParents(predecessorTasks[predecessorCounter].ParentTaskId, completeTasks).Where(x => !string.IsNullOrWhiteSpace(x.Predecessors)).Count() > 0)
                    {
                        if (!string.IsNullOrWhiteSpace(parentPredecessor))
                        {
                            parentPredecessor += ",";
                        }
                        parentPredecessor += string.Join(", ", GetTaskParents(predecessorTasks[predecessorCounter].ParentTaskId, completeTasks).Where(x => !string.IsNullOrWhiteSpace(x.Predecessors)).Select(x => x.Predecessors));
                    }

                    if (!string.IsNullOrWhiteSpace(parentPredecessor))
                    {
                        string[] predecessorsSlNoArray = parentPredecessor.Split(',');

                        if (predecessorsSlNoArray != null && predecessorsSlNoArray.Length > 0)
                        {
                            for (int slNoCounter = 0; slNoCounter < predecessorsSlNoArray.Length; slNoCounter++)
                            {
                                string strPredecessorSlNo = System.Text.RegularExpressions.Regex.Match(predecessorsSlNoArray[slNoCounter].Split(new[] { '+', '-' })[0], @"\d+").Value.Trim().ToUpper();
                                int predecessorsSlNo = 0;
                                Int32.TryParse(strPredecessorSlNo, out predecessorsSlNo);
                                if (predecessorsSlNo > 0)
                                {
                                    List<string> exParam = null;
                                    // If the predecessor already depends on the current task,
                                    // linking them the other way closes a cycle.
                                    if (!edges.Any(c => c.Item1 == predecessorsSlNo && c.Item2 == predecessorTasks[predecessorCounter].SLNO))
                                    {
                                        if (!edges.Any(c => c.Item1 == predecessorTasks[predecessorCounter].SLNO && c.Item2 == predecessorsSlNo))
                                        {
                                            edges.Add(new Tuple<int, int>(predecessorTasks[predecessorCounter].SLNO, predecessorsSlNo));
                                        }
                                        if (completeTasks.Where(x => x.SLNO == predecessorsSlNo).Count() > 0)
                                        {
                                            WorkBreakdownStructure.ScheduleTaskDetails incompleteTask = completeTasks.Where(x => x.SLNO == predecessorsSlNo).FirstOrDefault();
                                            predecessorTasks.Add(incompleteTask);
                                        }

                                        // Transitive step: every task already recorded as
                                        // depending on the current task now also depends on this
                                        // predecessor. Example: with (5,3) recorded and task 3
                                        // listing 2, pair (5,2) is added; if task 2 later lists 5,
                                        // pair (5,2) exists and 657 is returned for 5.
                                        List<Tuple<int, int>> transitiveElements = edges.Where(x => x.Item2 == predecessorTasks[predecessorCounter].SLNO).ToList();
                                        if (transitiveElements != null && transitiveElements.Count > 0)
                                        {
                                            for (int transitiveCounter = 0; transitiveCounter < transitiveElements.Count; transitiveCounter++)
                                            {
                                                // A cycle when the predecessor already depends on
                                                // that dependent task.
                                                if (!edges.Any(c => c.Item1 == predecessorsSlNo && c.Item2 == transitiveElements[transitiveCounter].Item1))
                                                {
                                                    if (!edges.Any(c => c.Item1 == transitiveElements[transitiveCounter].Item1 && c.Item2 == predecessorsSlNo))
                                                    {
                                                        edges.Add(new Tuple<int, int>(transitiveElements[transitiveCounter].Item1, predecessorsSlNo));
                                                    }
                                                }
                                                else
                                                {
                                                    exParam = new List<string>();
                                                    exParam.Add(predecessorsSlNo.ToString());
                                                    exception = CMsgManager.GetMessage(CEnumerator.Modules.WBS, 657, exParam);
                                                    cyclicRelationship = true;
                                                    return cyclicRelationship;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        exParam = new List<string>();
                                        exParam.Add(predecessorsSlNo.ToString());
                                        exception = CMsgManager.GetMessage(CEnumerator.Modules.WBS, 657, exParam);
                                        cyclicRelationship = true;
                                        return cyclicRelationship;
                                    }

                                }
                            }
                        }
                    }
                    // Checked once per queued task; after two minutes an exception carrying
                    // message 655 is thrown, which this method does not catch, so it reaches the
                    // caller once the finally block has run.
                    if (startingTime.AddMinutes(2) <= DateTime.Now)
                    {
                        throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 655));
                    }

                }
                
                

            }
            finally
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicEnd);
                objDiag = null;
            }
            // Reached with false when the walk ends without finding a cycle.
            return cyclicRelationship;
        }

        
        /// <summary>
        /// Gets the smart schedule task.
        /// </summary>
        /// <param name="oDataRequest">The data request.</param>
        public DataResponse GetSmartScheduledTaskList(DataRequest oDataRequest)
        {
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            CUtility objUtil = null;
            List<string> lstTask = null;
            List<string> lstParams = null;
            Dictionary<string, string> strCommands = null;
            DataResponse oDataResp = null;
            string extraQuery = string.Empty;
            long WBSId = -1;
            CUtility objUtility = new CUtility(ref moBaton);
            string strProc = string.Empty;
            try
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicBegin);
                CDBManager objDBMgr = new CDBManager(ref moBaton);
                // A null request records message 2, sets Failure status and returns null.
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2), "", -1, -1, "",
                        1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.MessageStatus.Failure;
                    return oDataResp;
                }
                // Only the first property named WBS_ID (any case) whose value is a long is used;
                // with none, WBSId stays -1 and is still passed to the query.
                for (int some = 0; some < oDataRequest.objectProperties.Count; some++)
                {
                    if (oDataRequest.objectProperties[some].PROPERTY is string)
                    {
                        if (oDataRequest.objectProperties[some].PROPERTY.ToString().ToUpper().Equals("WBS_ID") && oDataRequest.objectProperties[some].PROPERTY_VALUE is long)
                        {
                            WBSId = oDataRequest.objectProperties[some].PROPERTY_VALUE;
                            break;
                        }
                    }
                }
                objUtil = new CUtility(ref moBaton);
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    // A non-empty condition from MakeFilterCondition is wrapped as " AND ( ... )";
                    // an empty one leaves extraQuery empty.
                    extraQuery = objUtil.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (extraQuery.Length > 0)
                        extraQuery = " " + "AND" + " " + "(" + " " + extraQuery + " " + ")";
                }
                strCommands = new Dictionary<string, string>();
                lstParams = new List<string>();
                lstParams = new List<string>();
                // Template 395 takes the WBS id first and the filter clause, or an empty string,
                // second.
                lstParams.Add(WBSId.ToString());
                if (extraQuery.Length > 0)
                    lstParams.Add(extraQuery);
                else
                    lstParams.Add(string.Empty);
                strProc = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 395, lstParams);
                // The query is registered under the key TASK_LIST for GetData.
                strCommands.Add("TASK_LIST", strProc);
                oDataResp = new DataResponse();
                oDataResp = new CDBManager(ref moBaton).GetData(strCommands);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.MessageStatus.Success;
            }
            catch (Exception ex)
            {
                // Errors become message 1 with the exception text; the returned value is whatever
                // oDataResp held when the exception occurred.
                lstTask = new List<string>();
                lstTask.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, lstTask), "", -1, -1, "",
                        1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
            }
            finally
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLogicEnd);
                objDiag = null;
                lstTask = null;
                lstParams = null;
                objUtil = null;
            }
            return oDataResp;
        }
    }

}
