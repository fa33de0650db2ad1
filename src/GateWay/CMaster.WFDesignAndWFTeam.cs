/*
 * Serves as the gateway for workflow design and workflow team records, with each public method
 * wrapping the same-named method on PelvaNix.CMaster. Every method puts a new CBaton in the
 * moBaton field and passes it by reference to access control, diagnostics, the business gateway
 * and the exit helpers, so all of them share one message set for the call. Login is checked first,
 * and a rejected token returns early, but the finally block still runs. Write methods loop over
 * the request items and record an id and a status for each one, while the two readers copy a
 * single DataList. Every path ends by logging exit, calling ManageScheduledProcess(false) and
 * filling ProcessDetails through ExitHandler.
 */
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Master;

namespace PelvaNix.GateWay
{
    public partial class CMaster
    {
        /// <summary>
        /// Update Active state of he Design
        /// </summary>
        /// <param name="oWorkFlowDesignMasterRequest">complete Request Object</param>
        /// <returns></returns>
        public ProcessResponse ObsoleteWFDesignMaster(WorkFlowDesignMasterRequest oWorkFlowDesignMasterRequest)
        {
            // Starts as ErrorProcess so that the invalid-token branch, which runs before any item,
            // reports this code as the status; inside the loop each item's result replaces it.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ErrorProcess;
            // A new baton for each call means this request starts from a fresh message set rather
            // than whatever an earlier call left in the field.
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            // All helpers are built on the same baton, and this business-level CMaster does the
            // real work for each item; this gateway only wraps it.
            PelvaNix.CMaster oCBizGateway = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            ProcessResponse oResponse = new ProcessResponse();
            List<string> lastrErrMessage = null;
            Boolean bADError = false;
            int i;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // The incoming token is copied to the response before validation, so the caller
                // gets its own token back unless the access check below blanks it.
                oResponse.Token = oWorkFlowDesignMasterRequest.Token;
                // Only an InvalidToken result stops the call; any other code returned by
                // ManageLogin lets processing go on.
                if (oCAccessControl.ManageLogin(oResponse.Token, ref bADError, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL) == CEnumerator.ReturnCode.InvalidToken)
                {
                    // When ManageLogin sets bADError, the response carries an empty token instead
                    // of the one the caller sent.
                    if (bADError)
                    {
                        oResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    // Returning from inside try still runs the finally block, so a rejected call
                    // still gets exit diagnostics and ProcessDetails from ExitHandler.
                    return oResponse;
                }
                CTools oCTools= new CTools(ref moBaton);
                // Items are handled one by one in list order, and nothing here undoes earlier
                // items: if item 3 of 5 throws, items 1 and 2 have already gone to the business
                // layer and items 4 and 5 are never sent. An empty list skips the loop, so
                // ProcessStatus stays at the fresh baton's value.
                for (i = 0; i < oWorkFlowDesignMasterRequest.wfDesignMaster.Count; i++)
                {
                    // ProcessId is set before the call and ProcessStatus after it, so while an
                    // item is in the business layer the baton carries that item's id.
                    moBaton.Messages.ProcessId = oWorkFlowDesignMasterRequest.wfDesignMaster[i].PROCESS_ID.Value;
                    eReturnCode = oCBizGateway.ObsoleteWFDesignMaster(oWorkFlowDesignMasterRequest.wfDesignMaster[i]);
                    // This is overwritten on each pass, so after the loop it holds only the last
                    // item's code. For example, if the first item returns ErrorProcess and the
                    // second returns another code, the second code is what remains.
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }
            }
            catch (Exception exception)
            {
                lastrErrMessage = new List<string>();
                lastrErrMessage.Add(exception.Message);
                // Any exception from login, the loop or the business layer ends up here. Its
                // message is wrapped as a BIZLOGIC error entry on the baton, so the caller
                // receives a response instead of an exception.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lastrErrMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                // Failure replaces any status an earlier item left, so one failing item marks the
                // whole call as failed.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // Exit diagnosis runs on every path: normal end, early return and caught
                // exception.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oCExTools = new CTools(ref moBaton);
                PelvaNix.CUtility oScheduled = new PelvaNix.CUtility(ref moBaton);
                // Called with false on every exit path, after the work and before the exit handler
                // gathers details.
                oScheduled.ManageScheduledProcess(false);
                // ExitHandler gets the list by reference and may fill or replace it; the next line
                // picks up whatever list it leaves.
                oCExTools.ExitHandler(null, ref loProcessDetails);
                // The response takes the list reference before the local is set to null, so
                // clearing the local does not empty the returned details.
                oResponse.ProcessDetails = loProcessDetails;
                oCAccessControl = null;
                oCDiagnostics = null;
                oCBizGateway = null;
                loProcessDetails = null;
            }
            return oResponse;
        }
        /// <summary>
        /// Released Hold/UnHold/Cancel BE/Send back BE Design
        /// </summary>
        /// <param name="oWorkFlowDesignReleasedMasterRequest">complete Request Object</param>
        /// <returns></returns>
        public ProcessResponse ManageReleasedWFDesignMaster(WorkFlowDesignReleasedMasterRequest oWorkFlowDesignReleasedMasterRequest)
        {
            // ErrorProcess is again the status reported when the token is rejected before any item
            // runs.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ErrorProcess;
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCBizGateway = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            ProcessResponse oResponse = new ProcessResponse();
            List<string> lastrErrMessage = null;
            Boolean bADError = false;
            int i;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oResponse.Token = oWorkFlowDesignReleasedMasterRequest.Token;
                // The same login gate as the design obsolete call: only InvalidToken ends the call
                // early.
                if (oCAccessControl.ManageLogin(oResponse.Token, ref bADError, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL) == CEnumerator.ReturnCode.InvalidToken)
                {
                    if (bADError)
                    {
                        oResponse.Token = string.Empty;
                    }
                    // The status is set before returning so the baton's messages show the
                    // rejection as ErrorProcess.
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return oResponse;
                }
                CTools oCTools = new CTools(ref moBaton);
                // Each workFlowDesignReleasedMasterInfo entry is sent separately. An exception on
                // one entry stops the loop, and entries already sent are not rolled back here.
                for (i = 0; i < oWorkFlowDesignReleasedMasterRequest.workFlowDesignReleasedMasterInfo.Count; i++)
                {
                    moBaton.Messages.ProcessId = oWorkFlowDesignReleasedMasterRequest.workFlowDesignReleasedMasterInfo[i].PROCESS_ID.Value;
                    // The single released-design entry goes to the business method, which returns
                    // its ReturnCode.
                    eReturnCode = oCBizGateway.ManageReleasedWFDesignMaster(oWorkFlowDesignReleasedMasterRequest.workFlowDesignReleasedMasterInfo[i]);
                    // Only the last entry's code survives the loop as the final status.
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }
            }
            catch (Exception exception)
            {
                lastrErrMessage = new List<string>();
                lastrErrMessage.Add(exception.Message);
                // The exception text is the only detail kept; it becomes one BIZLOGIC error
                // message on the shared baton.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lastrErrMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                // Failure here overrides whatever status the loop had reached.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oCExTools = new CTools(ref moBaton);
                PelvaNix.CUtility oScheduled = new PelvaNix.CUtility(ref moBaton);
                // Scheduled-process handling runs with false before ExitHandler, the same order as
                // the other methods.
                oScheduled.ManageScheduledProcess(false);
                oCExTools.ExitHandler(null, ref loProcessDetails);
                // ProcessDetails is read from the list after ExitHandler has worked on it.
                oResponse.ProcessDetails = loProcessDetails;
                oCAccessControl = null;
                oCDiagnostics = null;
                oCBizGateway = null;
                loProcessDetails = null;
            }
            return oResponse;
        }
        /// <summary>
        /// Get WF Design Details
        /// </summary>
        /// <param name="oDataRequest">complete Request Object</param>
        /// <returns></returns>
        public DataResponse GetWFDesignDetails(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oResponse = new DataResponse();
            // Left null until the token passes, so a rejected call never builds the business
            // gateway.
            PelvaNix.CMaster oCBizGateway = null;
            List<string> lastoErrMessage = null;
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            string lastrErrMessage = string.Empty;
            Boolean bADError = false;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oResponse.Token = oDataRequest.Token;
                // A read gets the same login check as the writes; an InvalidToken result stops it
                // before any data is fetched.
                if (oCAccessControl.ManageLogin(oResponse.Token, ref bADError, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL) == CEnumerator.ReturnCode.InvalidToken)
                {
                    if (bADError)
                    {
                        oResponse.Token = string.Empty;
                    }
                    // Unlike the write methods, this early return sets no ProcessStatus and leaves
                    // DataList unassigned.
                    return oResponse;
                }
                oCBizGateway = new PelvaNix.CMaster(ref moBaton);
                // ProcessId and ProcessStatus are both fixed at 1 because a read has no per-item
                // PROCESS_ID to use.
                moBaton.Messages.ProcessId = 1;
                // Only DataList is taken from the business response; its other members are
                // dropped.
                oResponse.DataList = oCBizGateway.GetWFDesignDetails(oDataRequest).DataList;
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception exception)
            {
                lastoErrMessage = new List<string>();
                lastoErrMessage.Add(exception.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lastoErrMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oCExTools = new CTools(ref moBaton);
                PelvaNix.CUtility oScheduled = new PelvaNix.CUtility(ref moBaton);
                oScheduled.ManageScheduledProcess(false);
                oCExTools.ExitHandler(null, ref loProcessDetails);
                // Details from ExitHandler are attached on every path, so even a rejected or
                // failed read reports them.
                oResponse.ProcessDetails = loProcessDetails;
                oCAccessControl = null;
                oCDiagnostics = null;
                loProcessDetails = null;
            }
            return oResponse;
        }
        /// <summary>
        /// Get List of WF Design and WTeam name
        /// </summary>
        /// <param name="oDataRequest">complete Request Object</param>
        /// <returns></returns>
        public DataResponse GetWFDesignList(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oResponse = new DataResponse();
            // Built only after the token passes, matching GetWFDesignDetails.
            PelvaNix.CMaster oCBizGateway = null;
            List<string> lastoErrMessage = null;
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            string lastrErrMessage = string.Empty;
            Boolean bADError = false;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oResponse.Token = oDataRequest.Token;
                // The list read shares the login gate; a rejected token returns an empty DataList
                // slot and, where bADError is set, an empty token.
                if (oCAccessControl.ManageLogin(oResponse.Token, ref bADError, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL) == CEnumerator.ReturnCode.InvalidToken)
                {
                    if (bADError)
                    {
                        oResponse.Token = string.Empty;
                    }
                    return oResponse;
                }
                oCBizGateway = new PelvaNix.CMaster(ref moBaton);
                // One fixed ProcessId and status pair covers the whole list read.
                moBaton.Messages.ProcessId = 1;
                // The request is passed through unchanged, and only the DataList of the result is
                // kept.
                oResponse.DataList = oCBizGateway.GetWFDesignList(oDataRequest).DataList;
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception exception)
            {
                lastoErrMessage = new List<string>();
                lastoErrMessage.Add(exception.Message);
                // The error is logged as a BIZLOGIC message without changing ProcessStatus, so a
                // thrown read leaves the baton's initial status.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lastoErrMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oCExTools = new CTools(ref moBaton);
                PelvaNix.CUtility oScheduled = new PelvaNix.CUtility(ref moBaton);
                oScheduled.ManageScheduledProcess(false);
                oCExTools.ExitHandler(null, ref loProcessDetails);
                // This runs after ExitHandler so the response gets the list it produced.
                oResponse.ProcessDetails = loProcessDetails;
                oCAccessControl = null;
                oCDiagnostics = null;
                loProcessDetails = null;
            }
            return oResponse;
        }
        /// <summary>
        /// Create WF Team
        /// </summary>
        /// <param name="oWorkFlowTeamMasterRequest">complete Request Object</param>
        /// <returns></returns>
        public ProcessResponse CreateWFTeamMaster(WorkFlowTeamMasterRequest oWorkFlowTeamMasterRequest)
        {
            // Team creation uses the same structure as the design updates, with ErrorProcess as
            // the rejected-token status.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ErrorProcess;
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCBizGateway = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            ProcessResponse oResponse = new ProcessResponse();
            List<string> lastrErrMessage = null;
            Boolean bADError = false;
            int i;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oResponse.Token = oWorkFlowTeamMasterRequest.Token;
                // The token check comes before any team item is touched, so a rejected call
                // creates nothing.
                if (oCAccessControl.ManageLogin(oResponse.Token, ref bADError, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL) == CEnumerator.ReturnCode.InvalidToken)
                {
                    if (bADError)
                    {
                        oResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return oResponse;
                }
                CTools oCTools = new CTools(ref moBaton);
                // Teams in wfTeamMaster are created in list order. A throw on one team leaves
                // earlier ones created and later ones never attempted.
                for (i = 0; i < oWorkFlowTeamMasterRequest.wfTeamMaster.Count; i++)
                {
                    moBaton.Messages.ProcessId = oWorkFlowTeamMasterRequest.wfTeamMaster[i].PROCESS_ID.Value;
                    // Each team entry goes to the business-level create, and its ReturnCode
                    // becomes the current status.
                    eReturnCode = oCBizGateway.CreateWFTeamMaster(oWorkFlowTeamMasterRequest.wfTeamMaster[i]);
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }
            }
            catch (Exception exception)
            {
                lastrErrMessage = new List<string>();
                lastrErrMessage.Add(exception.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lastrErrMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                // A thrown error marks the whole batch as Failure, even if earlier teams were
                // created.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oCExTools = new CTools(ref moBaton);
                PelvaNix.CUtility oScheduled = new PelvaNix.CUtility(ref moBaton);
                oScheduled.ManageScheduledProcess(false);
                // ExitHandler fills the details list, which the response then takes before the
                // local is cleared.
                oCExTools.ExitHandler(null, ref loProcessDetails);
                oResponse.ProcessDetails = loProcessDetails;
                oCAccessControl = null;
                oCDiagnostics = null;
                oCBizGateway = null;
                loProcessDetails = null;
            }
            return oResponse;
        }
        /// <summary>
        /// Update WF Team
        /// </summary>
        /// <param name="oWorkFlowTeamMasterRequest">complete Request Object</param>
        /// <returns></returns>
        public ProcessResponse UpdateWFTeamMaster(WorkFlowTeamMasterRequest oWorkFlowTeamMasterRequest)
        {
            // Team update shares request type and flow with creation; only the business method
            // called differs.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ErrorProcess;
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCBizGateway = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            ProcessResponse oResponse = new ProcessResponse();
            List<string> lastrErrMessage = null;
            Boolean bADError = false;
            int i;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oResponse.Token = oWorkFlowTeamMasterRequest.Token;
                if (oCAccessControl.ManageLogin(oResponse.Token, ref bADError, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL) == CEnumerator.ReturnCode.InvalidToken)
                {
                    if (bADError)
                    {
                        oResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return oResponse;
                }
                CTools oCTools = new CTools(ref moBaton);
                // Updates are applied one team at a time with no batch rollback, so a mid-list
                // exception leaves a partial update.
                for (i = 0; i < oWorkFlowTeamMasterRequest.wfTeamMaster.Count; i++)
                {
                    moBaton.Messages.ProcessId = oWorkFlowTeamMasterRequest.wfTeamMaster[i].PROCESS_ID.Value;
                    // The business-level update returns the code recorded for this team.
                    eReturnCode = oCBizGateway.UpdateWFTeamMaster(oWorkFlowTeamMasterRequest.wfTeamMaster[i]);
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }
            }
            catch (Exception exception)
            {
                lastrErrMessage = new List<string>();
                lastrErrMessage.Add(exception.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lastrErrMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                // Failure overwrites the last per-team status when any step throws.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oCExTools = new CTools(ref moBaton);
                PelvaNix.CUtility oScheduled = new PelvaNix.CUtility(ref moBaton);
                oScheduled.ManageScheduledProcess(false);
                // The exit handler runs last, after the scheduled-process call.
                oCExTools.ExitHandler(null, ref loProcessDetails);
                oResponse.ProcessDetails = loProcessDetails;
                oCAccessControl = null;
                oCDiagnostics = null;
                oCBizGateway = null;
                loProcessDetails = null;
            }
            return oResponse;
        }
        /// <summary>
        /// Remove WF Team
        /// </summary>
        /// <param name="oWorkFlowTeamMasterRequest">complete Request Object</param>
        /// <returns></returns>
        public ProcessResponse RemoveWFteamMaster(WorkFlowTeamMasterRequest oWorkFlowTeamMasterRequest)
        {
            // Removal follows the same rejected-token and per-item pattern as the other team
            // calls.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ErrorProcess;
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCBizGateway = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            ProcessResponse oResponse = new ProcessResponse();
            List<string> lastrErrMessage = null;
            Boolean bADError = false;
            int i;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oResponse.Token = oWorkFlowTeamMasterRequest.Token;
                if (oCAccessControl.ManageLogin(oResponse.Token, ref bADError, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL) == CEnumerator.ReturnCode.InvalidToken)
                {
                    if (bADError)
                    {
                        oResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return oResponse;
                }
                CTools oCTools = new CTools(ref moBaton);
                // Teams are removed in list order. An empty wfTeamMaster list removes nothing and
                // leaves the fresh baton's status.
                for (i = 0; i < oWorkFlowTeamMasterRequest.wfTeamMaster.Count; i++)
                {
                    moBaton.Messages.ProcessId = oWorkFlowTeamMasterRequest.wfTeamMaster[i].PROCESS_ID.Value;
                    // Each entry is passed to the business-level remove. Its result replaces the
                    // status, so only the final team's code remains after the loop.
                    eReturnCode = oCBizGateway.RemoveWFteamMaster(oWorkFlowTeamMasterRequest.wfTeamMaster[i]);
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }
            }
            catch (Exception exception)
            {
                lastrErrMessage = new List<string>();
                lastrErrMessage.Add(exception.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lastrErrMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                // Any thrown error during removal sets Failure for the whole call.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oCExTools = new CTools(ref moBaton);
                PelvaNix.CUtility oScheduled = new PelvaNix.CUtility(ref moBaton);
                oScheduled.ManageScheduledProcess(false);
                // Details gathered from the shared baton are returned whether the removal
                // finished, stopped early or was rejected.
                oCExTools.ExitHandler(null, ref loProcessDetails);
                oResponse.ProcessDetails = loProcessDetails;
                oCAccessControl = null;
                oCDiagnostics = null;
                oCBizGateway = null;
                loProcessDetails = null;
            }
            return oResponse;
        }
        /// <summary>
        /// Release WF Team
        /// </summary>
        /// <param name="oWorkFlowTeamMasterRequest">complete Request Object</param>
        /// <returns></returns>
        public ProcessResponse ReleaseWFTeamMaster(WorkFlowTeamMasterRequest oWorkFlowTeamMasterRequest)
        {
            // Release is the last team action and uses the same status defaults as the others.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ErrorProcess;
            moBaton = new CBaton();
            CAccessControl oCAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCBizGateway = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            ProcessResponse oResponse = new ProcessResponse();
            List<string> lastrErrMessage = null;
            Boolean bADError = false;
            int i;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oResponse.Token = oWorkFlowTeamMasterRequest.Token;
                if (oCAccessControl.ManageLogin(oResponse.Token, ref bADError, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL) == CEnumerator.ReturnCode.InvalidToken)
                {
                    if (bADError)
                    {
                        oResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return oResponse;
                }
                CTools oCTools = new CTools(ref moBaton);
                // Each team is released in turn, and one exception stops the remaining releases.
                for (i = 0; i < oWorkFlowTeamMasterRequest.wfTeamMaster.Count; i++)
                {
                    moBaton.Messages.ProcessId = oWorkFlowTeamMasterRequest.wfTeamMaster[i].PROCESS_ID.Value;
                    // The business-level release decides the outcome for the team, and its code
                    // becomes the latest status.
                    eReturnCode = oCBizGateway.ReleaseWFTeamMaster(oWorkFlowTeamMasterRequest.wfTeamMaster[i]);
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }
            }
            catch (Exception exception)
            {
                lastrErrMessage = new List<string>();
                lastrErrMessage.Add(exception.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lastrErrMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                // Failure marks the whole release call when anything in the loop or the login
                // check throws.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                CTools oCExTools = new CTools(ref moBaton);
                PelvaNix.CUtility oScheduled = new PelvaNix.CUtility(ref moBaton);
                oScheduled.ManageScheduledProcess(false);
                // The caller always gets ProcessDetails from ExitHandler, which runs after
                // scheduled-process handling.
                oCExTools.ExitHandler(null, ref loProcessDetails);
                oResponse.ProcessDetails = loProcessDetails;
                oCAccessControl = null;
                oCDiagnostics = null;
                oCBizGateway = null;
                loProcessDetails = null;
            }
            return oResponse;
        }
    }
}
