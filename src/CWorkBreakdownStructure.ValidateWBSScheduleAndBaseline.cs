/*
 * Collects the blocking reasons that stop a WBS from being scheduled and baselined, instead of
 * stopping at the first one. The method builds its CDBManager, CSecurity and CTools on the shared
 * moBaton and runs the edit-permission check. It then counts WBS_HEADER and then WBS_DETAILS rows
 * using one WBS_ID parameter. Each failure is written through CTools.FillProcessDetails with the
 * latest baton message as its text, and Start and End diagnoses bracket the work through the
 * finally block.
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
        #region ValidateWBSScheduleAndBaseline

        /// <summary>
        /// Checks that a WBS may be scheduled and baselined: the user may edit it, it has a header row and at least
        /// one task row. Each failed check adds a row for the WBS to oDtScheduleProcessDetails (made when null), so
        /// the caller sees every reason together.
        /// </summary>
        /// <param name="iWBSId">WBS to schedule.</param>
        /// <param name="bStartWorkflow">The run also starts the workflows (names the process in the details).</param>
        /// <param name="oDtScheduleProcessDetails">Receives a row per failed check.</param>
        /// <returns>SUCCESS when every check passed, else INVALID_PARAMETER.</returns>
        private CEnumerator.ReturnCode ValidateWBSScheduleAndBaseline(int iWBSId, bool bStartWorkflow, ref DataTable oDtScheduleProcessDetails)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CSecurity oSecurity;
            CTools oTools;
            // Only the end of the try sets SUCCESS, so a failed check or an exception returns
            // INVALID_PARAMETER.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.INVALID_PARAMETER;
            DataSet oDsParm = null;
            List<string> oParameters = null;
            // Process name written into every detail row.
            string sProcess = bStartWorkflow ? "Schedule, baseline and start workflow" : "Schedule and baseline";
            bool bIsValid = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDBManager = new CDBManager(ref moBaton);
                oSecurity = new CSecurity(ref moBaton);
                oTools = new CTools(ref moBaton);
                // Creates the table through CTools when the caller passes null, and the ref
                // argument hands it back to the caller.
                if (oDtScheduleProcessDetails == null)
                {
                    oDtScheduleProcessDetails = oTools.CreateTableProcessDetails();
                }

                // Only ALLOW passes. No message is added here, so the detail row reuses the last
                // baton message, or an empty string when the baton holds none.
                if (oSecurity.CheckSecurity<CEnumerator.WorkBreakdownStructure.Security>(CEnumerator.Objects.WORK_BREAKDOWN_STRUCTURE, iWBSId, CEnumerator.WorkBreakdownStructure.Security.EDIT, moBaton.msLoginName) != CEnumerator.SecurityAccess.ALLOW)
                {
                    oTools.FillProcessDetails(oDtScheduleProcessDetails, iWBSId, sProcess, CEnumerator.Objects.WORK_BREAKDOWN_STRUCTURE, iWBSId, iWBSId.ToString(),
                                              CEnumerator.ReturnCode.Failure, moBaton.Messages.Count > 0 ? moBaton.Messages[moBaton.Messages.Count - 1] : string.Empty, -1, CEnumerator.ErrorType.Blocking);
                    bIsValid = false;
                }

                // One WBS_ID parameter set serves both row counts.
                oDsParm = new DataSet();
                CSQLManager.MakeParm(ref oDsParm, "WBS_ID", CEnumerator.DBManager.DataTypes.Integer, iWBSId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The details count runs only when a header row exists, so at most one of messages
                // 332 and 377 is added.
                if (oDBManager.GetRowCount("WBS_HEADER", "WBS_ID", oDsParm) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 332, null, 1), "", -1, -1);
                    oTools.FillProcessDetails(oDtScheduleProcessDetails, iWBSId, sProcess, CEnumerator.Objects.WORK_BREAKDOWN_STRUCTURE, iWBSId, iWBSId.ToString(),
                                              CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Blocking);
                    bIsValid = false;
                }
                else if (oDBManager.GetRowCount("WBS_DETAILS", "WBS_ID", oDsParm) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 377, null, 1), "", -1, -1);
                    oTools.FillProcessDetails(oDtScheduleProcessDetails, iWBSId, sProcess, CEnumerator.Objects.WORK_BREAKDOWN_STRUCTURE, iWBSId, iWBSId.ToString(),
                                              CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Blocking);
                    bIsValid = false;
                }

                if (bIsValid)
                {
                    eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                // An exception adds only a baton message with its text, and no detail row;
                // INVALID_PARAMETER is returned.
                oParameters = new List<string>();
                oParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 1, oParameters));
            }
            finally
            {
                // Runs on every exit and pairs with the Start diagnosis.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDsParm = null;
                oParameters = null;
            }
            return eReturnCode;
        }

        #endregion
    }
}
