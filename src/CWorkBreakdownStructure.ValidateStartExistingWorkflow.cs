/*
 * Checks whether a workflow may be started for a task by validating each of its non-summary rows.
 * The task ID comes from the INPUT_MAIN table, and its details come from a SQL query built by
 * CSQLManager and run through CDBManager. Every non-summary row is checked for start permission,
 * for a required document number, and for a run ID when workflow links exist. Each failure adds a
 * message to moBaton.Messages and a row to the input's PROCESS_DETAILS table. The loop keeps going
 * after a failure so that every failing row is reported, and the result is Success only if no row
 * failed.
 */
namespace PelvaNix
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Wrench_DataContract;
    using Wrench_MessageBank;
    using Wrench_SQLBank;
    using Wrench_Shared;
    using Wrench_Utilities;
    using Enumerator = Wrench_Shared.CEnumerator;

    /// <summary>
    /// Class Responsibility:Handles all operations in work breakdown structure form from Viewpoint.
    /// </summary>
    public partial class CWorkBreakdownStructure
    {
        #region Private Methods

        /// <summary>
        /// This routine validates whether the workflow can be started for the non summary tasks of the given task
        /// </summary>
        /// <param name="odsInput">odsInput is a dataset that contains process input parameters</param>
        /// <returns>Will be either 1 or -1 (Success) or (Failed)</returns>
        private Enumerator.ReturnCode ValidateStartExistingWorkflow(DataSet odsInput)
        {
            // Diagnostics are started here and ended in the finally block, so the start and end
            // calls stay paired on every exit path, including the early returns.
            CDiagnostics oWrenchDiagnostics = new CDiagnostics(ref moBaton);
            CWorkflow oWorkflow = null;
            CSecurity oSecurity;
            CTools oTools;
            // The code starts from Failed so that every early return and the catch path report
            // failure; only the final check after the loop changes it to Success.
            Enumerator.ReturnCode eReturnCode = Enumerator.ReturnCode.Failed;
            DataSet odsTaskDetails = null;
            DataSet odsCanWorkflowStart = null;
            DataRow[] ariTaskRows = null;
            List<string> liStrings = null;
            List<string> liSqlRemarksValues = null;
            string sSql = String.Empty;
            string sErrRemarks = String.Empty;
            bool bProceed = true;
            bool bIsAdmin = false;
            int iTaskId = -1;
            int iRunId = -1;
            int iWfTaskId = -1;
            int iSearchDocNoReq = -1;
            int iIsDocumentTask = -1;
            try
            {
                oWrenchDiagnostics.WrenchDiagnosis(Enumerator.DiagnosisTrigger.Start);
                // Validate Task ID
                if (odsInput == null || odsInput.Tables.Count < 1 || !odsInput.Tables.Contains("INPUT_MAIN") ||
               odsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse((odsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"]).ToString(), out iTaskId))
                {
                    // A missing dataset or table, an empty table, or a TASK_ID that does not parse
                    // all give the same workflow message 2.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.WORKFLOW, 2), String.Empty, -1, -1, string.Empty, 1, null, Enumerator.MessageType.Failed);
                    return eReturnCode;
                }
                CDBManager oDbManager = new CDBManager(ref moBaton);
                oSecurity = new CSecurity(ref moBaton);
                oTools = new CTools(ref moBaton);
                // Validate Task Existence
                oWorkflow = new CWorkflow(ref moBaton);
                liSqlRemarksValues = new List<string>();
                liSqlRemarksValues.Add(iTaskId.ToString());
                // The task ID is put into the SQL text through its remarks values, and the query
                // returns one row per related task in the first table.
                sSql = CSQLManager.GetSQL(Enumerator.Modules.WORKFLOW, (int)Enumerator.SQLs.GET_TASK_DETAILS_FOR_TASK_ID, liSqlRemarksValues);
                odsTaskDetails = oDbManager.GetData(sSql, false);
                if (odsTaskDetails == null || odsTaskDetails.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.VALIDATIONS, (int)Enumerator.VRules.TABLE_DATASET_NULL), string.Empty, -1, -1, string.Empty, 1, null, Enumerator.MessageType.Failed);
                    return eReturnCode;
                }
                else if (odsTaskDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.WORKFLOW, 2), String.Empty, -1, -1, string.Empty, 1, null, Enumerator.MessageType.Failed);
                    bProceed = false;
                    return eReturnCode;
                }
                // Only rows with IS_SUMMARY equal to 0 are checked. If none match, the loop does
                // not run, bProceed stays true, and the method returns Success.
                ariTaskRows = odsTaskDetails.Tables[0].Select("IS_SUMMARY = 0");
                odsCanWorkflowStart = new DataSet();
                for (int iRowCount = 0; iRowCount < ariTaskRows.Length; iRowCount++)
                {
                    // If parsing fails, TryParse sets the output to 0. An empty RUN_ID therefore
                    // becomes 0, which counts as no run in the check below.
                    Int32.TryParse(ariTaskRows[iRowCount]["TASK_ID"].ToString(), out iWfTaskId);
                    Int32.TryParse(ariTaskRows[iRowCount]["RUN_ID"].ToString(), out iRunId);
                    // A row fails only if the user is not active on it and the START_WORKFLOW
                    // check is not ALLOWED. Because of short-circuiting, an active user never
                    // triggers the security check. The same odsCanWorkflowStart dataset is passed
                    // by reference for every row.
                    if (!oWorkflow.IsActiveUser(iWfTaskId, Enumerator.Objects.WORKFLOW, moBaton.msLoginName, ref odsCanWorkflowStart) && !bIsAdmin && (oSecurity.CheckSecurity(Enumerator.Objects.WORKFLOW, iWfTaskId, Enumerator.Task.Security.START_WORKFLOW, moBaton.msLoginName) != Enumerator.SecurityAccess.ALLOWED))
                    {
                        oTools.FillProcessDetails(odsInput.Tables["PROCESS_DETAILS"], iTaskId, sErrRemarks, Enumerator.Objects.WORKFLOW, iTaskId, ariTaskRows[iRowCount]["TASK_NAME"].ToString(), Enumerator.ReturnCode.Failed, moBaton.Messages[moBaton.Messages.Count - 1]);
                        bProceed = false;
                    }
                    Int32.TryParse(ariTaskRows[iRowCount]["IS_DOCUMENTTASK"].ToString(), out iIsDocumentTask);
                    Int32.TryParse(ariTaskRows[iRowCount]["DOC_NO_REQ_SCHE"].ToString(), out iSearchDocNoReq);

                    // A document task needs a document number only when DOC_NO_REQ_SCHE is 1. For
                    // example, IS_DOCUMENTTASK=1, DOC_NO_REQ_SCHE=1 and an empty DOC_NO give
                    // message 13, while DOC_NO_REQ_SCHE=0 lets the row pass.
                    if (iIsDocumentTask == 1 && ariTaskRows[iRowCount]["DOC_NO"].ToString().Length == 0 && iSearchDocNoReq == 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.WORKFLOW, 13), String.Empty, -1, -1, string.Empty, 1, null, Enumerator.MessageType.Failed);
                        // The message just added is the last one in the list, so that message is
                        // the one recorded against this row in PROCESS_DETAILS.
                        oTools.FillProcessDetails(odsInput.Tables["PROCESS_DETAILS"], iTaskId, sErrRemarks, Enumerator.Objects.WORKFLOW, iTaskId, ariTaskRows[iRowCount]["TASK_NAME"].ToString(), Enumerator.ReturnCode.Failed, moBaton.Messages[moBaton.Messages.Count - 1]);
                        bProceed = false;
                    }

                    // For example, a RUN_ID of "" parses to 0, so if the task has a direct or
                    // indirect workflow link, the row fails with message 143. A RUN_ID of 5 skips
                    // the link lookup because the condition short-circuits.
                    if (iRunId < 1 && oWorkflow.HasDirectOrIndirectWF(iWfTaskId, Enumerator.Objects.WORKFLOW))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.WORKFLOW, 143), String.Empty, -1, -1, string.Empty, 1, null, Enumerator.MessageType.Failed);
                        oTools.FillProcessDetails(odsInput.Tables["PROCESS_DETAILS"], iTaskId, sErrRemarks, Enumerator.Objects.WORKFLOW, iTaskId, ariTaskRows[iRowCount]["TASK_NAME"].ToString(), Enumerator.ReturnCode.Failed, moBaton.Messages[moBaton.Messages.Count - 1]);
                        bProceed = false;
                    }
                }
                if (bProceed)
                {
                    eReturnCode = Enumerator.ReturnCode.Success;
                }
            }
            catch (Exception oExcep)
            {
                liStrings = new List<string>();
                liStrings.Add(oExcep.Message);
                // The exception text goes into the workflow message as a parameter, and
                // eReturnCode stays Failed.
                moBaton.Messages.Add(CMsgManager.GetMessage(Enumerator.Modules.WORKFLOW, 1, liStrings), String.Empty, -1, -1, string.Empty, 1, null, Enumerator.MessageType.Failed);
            }
            finally
            {
                oWrenchDiagnostics.WrenchDiagnosis(Enumerator.DiagnosisTrigger.End);
                oWrenchDiagnostics = null;
                // These references are cleared after the diagnostics end call, which runs on every
                // exit path.
                odsTaskDetails = null;
                ariTaskRows = null;
                liSqlRemarksValues = null;
                oSecurity = null;
                oWorkflow = null;
                liStrings = null;
                oTools = null;
                odsCanWorkflowStart = null;
            }
            return eReturnCode;
        }

        #endregion Private Methods
    }
}
