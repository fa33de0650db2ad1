/*
 * Validates and carries out predecessor removal for a task, and validates whether a task can be
 * scheduled, with or without starting its workflow. RemoveTaskLinking calls
 * ValidateRemoveTaskLinking first, and runs its queued SQL statements only if validation succeeds.
 * ValidateTaskScheduleAndStartWorkflow loads the task row and checks its order, end date, calendar
 * right and plan dates. It then loads the related rows and checks edit rights, document numbers
 * and plan dates on each non-summary row. Failures go to moBaton.Messages, and the scheduling
 * check also writes blocking entries to the caller's PROCESS_DETAILS table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Newtonsoft.Json;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using System.Net.Mime;
using Wrench_Radar;
using System.Linq;
using PelvaNix;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Validates remove-link input in three steps: the basic table check,
        /// ValidateDataRemoveTaskLinking, and then a rejection of tasks whose status is Blank.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveTaskLinking(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> oParam = null;
            string sSQL = string.Empty;
            // bError stays true while no check has failed and is set to false on a failure.
            // Success requires that it is still true.
            bool bError = true;
            int iTaskID = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // At least two tables, an INPUT_MAIN row and an integer TASK_ID are required.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskID))
                {
                    // Invalid parameters
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2));
                    return eReturnCode;
                }
                // When this called validation fails, it is left to report its own messages, and
                // none is added here.
                if (ValidateDataRemoveTaskLinking(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return eReturnCode;
                }

                // A task whose status is Blank gets message 178 and fails validation.
                if (GetStatus_Task(iTaskID) == CEnumerator.Task.Status.Blank)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 178));
                    bError = false;
                }
                if (bError)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                oParam = new List<string>();
                oParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, oParam));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oParam = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Removes predecessor links for the task in INPUT_MAIN. It builds a list of parameterized
        /// SQL statements from INPUT_TASK_LINKED_WBS_REMOVE and passes all of them to one
        /// ExecuteSQL call.
        /// </summary>
        private CEnumerator.ReturnCode RemoveTaskLinking(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> oParam = null;
            List<string> oQuery = null;
            int iTaskID = -1;
            List<SQL> oQuerySecured = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (oDsInput == null || oDsInput.Tables.Count < 2)
                {
                    // Invalid parameters
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2));
                    return eReturnCode;
                }

                // Removal goes ahead only after validation succeeds, and validation adds its own
                // messages when it fails.
                if (ValidateRemoveTaskLinking(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return eReturnCode;
                }

                 // TASK_ID is parsed again here; it always succeeds, because
                 // ValidateRemoveTaskLinking already required an integer TASK_ID.
                 int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskID);
                oDBManager = new CDBManager(ref moBaton);

                oQuerySecured = new List<SQL>();
                //Fetch all the remove predecessor
                foreach (DataRow dr in oDsInput.Tables["INPUT_TASK_LINKED_WBS_REMOVE"].Rows)
                {
                    // A row with CLEAR_ALL_PREDECESSORS set to "1" adds statement 2024 with only
                    // the task id and ends the loop, while statements queued for earlier rows stay
                    // in the list. For example, rows (PRE 5), (clear all), (PRE 7) give
                    // [2019(task, 5), 2024(task)], and the row with PRE 7 is not read.
                    if (dr["CLEAR_ALL_PREDECESSORS"].ToString().Equals("1"))
                    {
                        oQuery = new List<string>();
                        oQuery.Add(iTaskID.ToString());
                        oQuerySecured.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 2024), Parameter = oQuery });
                        break;
                    }
                    // Any other row adds statement 2019 with the parameters in the order task id,
                    // then PRE_TASK_ID.
                    oQuery = new List<string>();
                    oQuery.Add(iTaskID.ToString());
                    oQuery.Add(dr["PRE_TASK_ID"].ToString());
                    oQuerySecured.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 2019), Parameter = oQuery });
                }

                // Any result other than Success from the batch is reported as DataAltered, and the
                // method returns Failure.
                if (oDBManager.ExecuteSQL(oQuerySecured) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NONE, (int)CEnumer.Error.DataAltered));
                    return eReturnCode;
                }

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oParam = new List<string>();
                oParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, oParam));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                oQuery = null;
                oParam = null;
                oQuerySecured = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Validates scheduling a task. bStartWorkflow only chooses the process name that is
        /// written to PROCESS_DETAILS.
        /// </summary>
        private CEnumerator.ReturnCode ValidateTaskScheduleAndStartWorkflow(DataSet oDsInput, bool bStartWorkflow)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CWorkflow oWorkflow = new CWorkflow(ref moBaton);
            CDBManager oDBManager;
            CSecurity oSecurity;
            CTools oTools;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            DataSet oDs = null;
            DataSet oDS1 = null;
            DataSet oDsActiveUser = null;
            DataRow[] Rows1 = null;
            List<string> oParam = null;
            List<string> oParam1 = null;
            DateTime dtEndDate = DateTime.MinValue;
            string sSQL = string.Empty;
            string sProcess = string.Empty;
            bool bError = true;
            bool bSkipEditSecurity = false;
            bool bIsEndDateExisted = false;
            int iOrderID = -1;
            int iTaskID = -1;
            int iWBSID = -1;
            int iTaskStatus = -1;
            int iChildTaskID = -1;
            int iDocumentTask = -1;
            int iDocumentRequiredOnSchedule = -1;
            int iRunID = -1;
            int iMinRuleDateAsSchStart = -1;
            int iIsSummary = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskID))
                {
                    // Invalid parameters
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2));
                    return eReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                oSecurity = new CSecurity(ref moBaton);
                oTools = new CTools(ref moBaton);
                oWorkflow = new CWorkflow(ref moBaton);
                oParam1 = new List<string>();
                oParam1.Add(iTaskID.ToString());
                // Statement 5 loads the task row, and FilterFields narrows it to the listed
                // columns, all of which are read below.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, 5, oParam1), "ORDER_ID,END_DATE,WBS_ID,TASK_STATUS,OBJECT_NUMBER,MIN_RULE_DATE_AS_SCH_START,PLAN_START_DATE,PLAN_FINISH_DATE,IS_SUMMARY");
                oDs = oDBManager.GetData(sSQL);
                // A null result or one with no tables is reported as DataAltered and ends
                // validation.
                if (oDs == null || oDs.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NONE, (int)CEnumer.Error.DataAltered));
                    return eReturnCode;
                }
                // If there is no row, the ids and flags keep their -1 defaults. The order check
                // below then fails, and the summary-task date rule is skipped because -1 is not 0.
                if (oDs.Tables[0].Rows.Count > 0)
                {
                    Int32.TryParse(oDs.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                    // An END_DATE that does not parse, such as DBNull, which gives an empty
                    // string, leaves bIsEndDateExisted false and skips the end-date check.
                    if (DateTime.TryParse(oDs.Tables[0].Rows[0]["END_DATE"].ToString(), out dtEndDate))
                    {
                        bIsEndDateExisted = true;
                    }
                    Int32.TryParse(oDs.Tables[0].Rows[0]["WBS_ID"].ToString(), out iWBSID);
                    Int32.TryParse(oDs.Tables[0].Rows[0]["TASK_STATUS"].ToString(), out iTaskStatus);
                    Int32.TryParse(oDs.Tables[0].Rows[0]["MIN_RULE_DATE_AS_SCH_START"].ToString(), out iMinRuleDateAsSchStart);
                    Int32.TryParse(oDs.Tables[0].Rows[0]["IS_SUMMARY"].ToString(), out iIsSummary);
                }

                if (bStartWorkflow)
                {
                    sProcess = "Schedule and start workflow";
                }
                else
                {
                    sProcess = "Schedule";
                }
                // An order id below 1, including the no-row case, adds message 92. Validation goes
                // on so that the later checks are also reported.
                if (iOrderID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 92));
                    bError = false;
                }
                // The end date must be strictly later than now. For example, an end date of
                // yesterday, or one equal to the current time, adds message 93.
                if (bIsEndDateExisted && !(dtEndDate > DateTime.Now))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 93));
                    bError = false;
                }
               
                // When SKIP_EDIT_SECURITY is "1", both the WBS Calendar check and the per-row Edit
                // check below are bypassed.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY") &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_SECURITY"].ToString().Equals("1"))
                {
                    bSkipEditSecurity = true;
                }
                // If the Calendar right on the WBS is not Yes, a blocking entry is recorded and
                // the method returns at once, so the per-row checks never run.
                if (!bSkipEditSecurity && oSecurity.CheckSecurity(CEnumerator.Objects.WBS,
                                    iWBSID,
                                    CEnumerator.WorkBreakdownStructure.Security.Calendar,
                                    moBaton.msLoginName,
                                    false) != CEnumerator.SecurityAccess.Yes)
                {
                    // The entry uses the latest baton message, and OBJECT_NUMBER when a task row
                    // exists or an empty name when it does not.
                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iTaskID, sProcess, CEnumerator.Objects.Task,
                                        iTaskID, (oDs.Tables[0].Rows.Count > 0 ? oDs.Tables[0].Rows[0]["OBJECT_NUMBER"].ToString() : string.Empty),
                                        CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1,
                                         CEnumerator.ErrorType.Blocking);
                    bError = false;
                    return eReturnCode;
                }
                //MinStartDate rule
                if (iMinRuleDateAsSchStart == 0 && iIsSummary == 0)
                {
                    // This rule applies only when MIN_RULE_DATE_AS_SCH_START is 0 and the task is
                    // not a summary, and both plan dates must be present. Reading Rows[0] is safe
                    // here because without a row the flags stay -1 and this block is not entered.
                    if (oDs.Tables[0].Rows[0]["PLAN_START_DATE"] == DBNull.Value || oDs.Tables[0].Rows[0]["PLAN_FINISH_DATE"] == DBNull.Value)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 458));
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iTaskID, sProcess, CEnumerator.Objects.Task,
                                            iTaskID, oDs.Tables[0].Rows[0]["OBJECT_NUMBER"].ToString(),
                                            CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1,
                                             CEnumerator.ErrorType.Blocking);
                        bError = false;
                        return eReturnCode;
                    }
                }
               
                oParam1 = new List<string>();
                oParam1.Add(iTaskID.ToString());
                // Statement 47 gives the rows that the loop reads: TASK_ID, RUN_ID, TASK_NAME,
                // IS_DOCUMENTTASK, DOC_NO_REQ_SCHE, DOC_NO, IS_SUMMARY and the plan dates.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 47, oParam1);
                oDS1 = oDBManager.GetData(sSQL);
                if (oDS1 == null || oDS1.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.NONE, (int)CEnumer.Error.DataAltered));
                    return eReturnCode;
                }
                // No related rows adds message 2 and ends validation.
                if (oDS1.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 2));
                    bError = false;
                    return eReturnCode;
                }
                // Summary rows are left out. If every row is a summary, the loop does not run, and
                // the result depends only on the earlier checks.
                Rows1 = oDS1.Tables[0].Select("IS_SUMMARY = 0");
                oDsActiveUser = new DataSet();
                // The loop does not stop at a failing row. Each failure adds its own blocking
                // entry, so all problems are reported together.
                for (int j = 0; j < Rows1.Length; j++)
                {                   
                    int.TryParse(Rows1[j]["TASK_ID"].ToString(), out iChildTaskID);
                    int.TryParse(Rows1[j]["RUN_ID"].ToString(), out iRunID);

                    // The conditions short-circuit: the child's Edit right is checked only when
                    // the user is not active on the main task and the skip flag is not set.
                    // IsActiveUser is given the main task id, and CheckSecurity is given the child
                    // id.
                    if (!oWorkflow.IsActiveUser(iTaskID, CEnumerator.Objects.Task, moBaton.msLoginName, ref oDsActiveUser, false) &&
                        !bSkipEditSecurity &&
                        oSecurity.CheckSecurity(CEnumerator.Objects.Task,
                                    iChildTaskID,
                                    CEnumerator.Task.Security.Edit,
                                    moBaton.msLoginName,
                                    false) != CEnumerator.SecurityAccess.Yes)
                    {
                        // The entry records the main task id together with the child row's
                        // TASK_NAME.
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iTaskID, sProcess, CEnumerator.Objects.Task,
                                            iTaskID, Rows1[j]["TASK_NAME"].ToString(),
                                            CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1,
                                             CEnumerator.ErrorType.Blocking);
                        bError = false;
                    }
                    // A document number is required only when IS_DOCUMENTTASK is 1,
                    // DOC_NO_REQ_SCHE is 1 and DOC_NO is empty. For example, DOC_NO_REQ_SCHE 0
                    // with an empty DOC_NO passes.
                    int.TryParse(Rows1[j]["IS_DOCUMENTTASK"].ToString(), out iDocumentTask);
                    int.TryParse(Rows1[j]["DOC_NO_REQ_SCHE"].ToString(), out iDocumentRequiredOnSchedule);
                    //Document validation for document task
                    if (iDocumentTask == 1 && Rows1[j]["DOC_NO"].ToString().Length==0 && iDocumentRequiredOnSchedule==1)
                    {
                        // Requested document doesn't exist
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 13));
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iTaskID, sProcess, CEnumerator.Objects.Task,
                                            iTaskID, Rows1[j]["TASK_NAME"].ToString(),
                                            CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1,
                                             CEnumerator.ErrorType.Blocking);
                        bError = false;
                    }

                    //MinStartDate rule
                    if (iMinRuleDateAsSchStart == 0)
                    {
                        // This per-row date rule uses the main task's MIN_RULE_DATE_AS_SCH_START.
                        // Unlike the main-task rule it does not return, so every row is checked.
                        if (Rows1[j]["PLAN_START_DATE"] == DBNull.Value || Rows1[j]["PLAN_FINISH_DATE"] == DBNull.Value)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 458));
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iTaskID, sProcess, CEnumerator.Objects.Task,
                                                iTaskID, Rows1[j]["TASK_NAME"].ToString(),
                                                CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1,
                                                 CEnumerator.ErrorType.Blocking);
                            bError = false;
                        }
                    }

                }
                // Success requires that no check, either on the main task or on any row, set
                // bError to false.
                if (bError)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                oParam = new List<string>();
                oParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, oParam));
            }
            finally
            {
                // This runs on every path, including the early returns, so each Start diagnosis is
                // matched by an End.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                oDS1 = null;
                oDs = null;
                Rows1 = null;
                oParam1 = null;
                oSecurity = null;
                oWorkflow = null;
                oParam = null;
                oTools = null;
                oDsActiveUser = null;
            }
            return eReturnCode;
        }
    }
}
