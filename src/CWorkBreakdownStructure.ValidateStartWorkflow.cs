/*
 * Decides whether the workflow of one task may be started, and reports each reason it may not as a
 * message on moBaton. The input is checked first, then the task row is loaded, and then the
 * approval status and the START_WORKFLOW right are tested. The checks after the load do not stop
 * at the first failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region ValidateStartWorkflow

        /// <summary>
        /// Checks that the workflow of the task in INPUT_MAIN (OBJECT_ID) may be started: the task exists, no
        /// approval cycle is running on it (APP_STATUS_CODE empty) and the user holds the START_WORKFLOW right
        /// on it. Every check runs, so the user sees every reason together.
        /// </summary>
        /// <param name="oDsInput">Input of StartWorkFlow.</param>
        /// <returns>DV_SUCCESS when the workflow may start, else DV_FAILURE with a message on the baton.</returns>
        private CEnumerator.ReturnCode ValidateStartWorkflow(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CSecurity oSecurity;
            // The method starts as DV_FAILURE, so every early return and the exception path report
            // failure without setting it again.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.DV_FAILURE;
            DataSet oDataSet = null;
            List<string> oParameters = null;
            string sSQL = string.Empty;
            bool bIsValid = true;
            int iTaskId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // OBJECT_ID must parse as an integer of at least 1. For example, "0", "-3" or
                // "abc" all end here with MANDATORY_INFO_MISSING, before any database work.
                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iTaskId) || iTaskId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.Workflow.Messages.MANDATORY_INFO_MISSING, null));
                    return eReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                oSecurity = new CSecurity(ref moBaton);

                oParameters = new List<string>();
                oParameters.Add(iTaskId.ToString());
                // FilterFields limits the task query to APP_STATUS_CODE and TASK_NAME. Only
                // APP_STATUS_CODE is read below.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.Task.SQLs.GET_TASK_MIN_DET_W_ID, oParameters), "APP_STATUS_CODE,TASK_NAME");
                oDataSet = oDBManager.GetData(sSQL);
                // A null result or one with no tables is reported as a failed data read. This is
                // kept apart from the no-row case below, which means the task id does not exist.
                if (oDataSet == null || oDataSet.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Database, (int)CEnumerator.Database.Messages.DB_GET_DATA_FAIL, null));
                    return eReturnCode;
                }
                if (oDataSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.Task.Messages.TASK_INVALID, null));
                    return eReturnCode;
                }

                // A running approval cycle must end before a workflow starts again.
                if (oDataSet.Tables[0].Rows[0]["APP_STATUS_CODE"].ToString().Length > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.Workflow.Messages.WORKFLOW_IN_PROGRESS, null));
                    // The method does not return here, so the security check still runs and both
                    // failures can be reported together.
                    bIsValid = false;
                }

                // Any result other than Allow counts as a failure.
                if (oSecurity.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.Task, iTaskId, CEnumerator.Task.Security.START_WORKFLOW, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                {
                    bIsValid = false;
                }

                if (bIsValid)
                {
                    eReturnCode = CEnumerator.ReturnCode.DV_SUCCESS;
                }
            }
            catch (Exception ex)
            {
                oParameters = new List<string>();
                oParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.General.Messages.UNHANDLED, oParameters));
            }
            finally
            {
                // This runs on every path, including the early returns, so each Start diagnosis is
                // matched by an End.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDataSet = null;
                oParameters = null;
            }
            return eReturnCode;
        }

        #endregion
    }
}
