/*
 * Exposes workflow-team and calendar master operations at the gateway layer, each wrapping a call
 * into PelvaNix.CMaster with token validation, diagnostics and response assembly. Every method
 * first replaces the shared moBaton field with a fresh CBaton and passes it by ref into each
 * helper it creates, so access control, diagnostics, the business master, tools and utility all
 * work on the same per-call baton. The write methods loop over the request's items and record each
 * item's process id and return code on the baton, while the read methods copy only the DataList
 * from the business call. In every method the finally block logs the diagnostic exit, calls
 * ManageScheduledProcess(false), lets ExitHandler fill the process-detail list and attaches that
 * list to the response. The three workflow-team methods are marked Obsolete with error set to
 * true, so any compiled call to them is rejected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.Globalization;
using System.Xml.Serialization;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Master;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using ProcessResponse = Wrench_DataContract.Utilities.ProcessResponse;

namespace PelvaNix.GateWay
{
    /// <summary>
    /// Master related functions
    /// </summary>
    public partial class CMaster
    {
        /// <summary>
        /// Obsolete Wf Team Master
        /// </summary>
        /// <param name="oWorkFlowTeamMasterRequest"></param>
        /// <returns></returns>
        [Obsolete("This method is deprecated and will be removed in a future release. Please use Activity/ManageActivityTeamMaster API instead.", true)]
        public ProcessResponse ObsoleteWFTeamMaster(WorkFlowTeamMasterRequest oWorkFlowTeamMasterRequest)
        {
            // Starts as the failure code; it is the value written to ProcessStatus if the token
            // check fails, and it is overwritten by each item's result inside the loop.
            ReturnCode DCReturnCode = ReturnCode.WFTeamManagementFailed;
            // A new baton must exist before any helper is built, since every helper below takes
            // the field by ref; replacing it here also discards any messages a previous call on
            // this instance left on it.
            moBaton = new CBaton();

            CAccessControl loAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics moDiagnosis = new CDiagnostics(ref moBaton);

            // Built before the token check, so the business master exists even for requests that
            // are rejected at login.
            PelvaNix.CMaster moMaster = new PelvaNix.CMaster(ref moBaton);

            List<ProcessDetail> moProcessDetail = new List<ProcessDetail>();

            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> laMessage = null;
            bool blnExpired = false;
            int i;

            try
            {
                // Entry is logged first so the Exit call in finally always has a matching entry,
                // including after an early return or an exception.
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Entry);
                // The request token is echoed back by default; only the expired case below blanks
                // it.
                oProcessResponse.Token = oWorkFlowTeamMasterRequest.Token;

                // Only a TokenInvalid result stops the call; any other return code from
                // ManageLogin lets processing continue. The blnExpired flag is passed by ref and
                // read afterwards.
                if (loAccessControl.ManageLogin(oProcessResponse.Token, ref blnExpired, true, Modules.ALL, SubModules.ALL, false) == ReturnCode.TokenInvalid)
                {
                    // Clearing the token on expiry tells the caller not to reuse it, while an
                    // invalid but unexpired token is echoed back unchanged.
                    if (blnExpired == true)
                        oProcessResponse.Token = string.Empty;

                    // Rejected requests end with WFTeamManagementFailed as their status; the
                    // return still passes through finally, so ProcessDetails is filled on this
                    // path too.
                    moBaton.Messages.ProcessStatus = (int)DCReturnCode;
                    return oProcessResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Items are handled one at a time against the same baton. With an empty list no
                // item runs and the loop never touches ProcessStatus or ProcessId; a null list
                // throws and lands in the catch block.
                for (i = 0; i < oWorkFlowTeamMasterRequest.wfTeamMaster.Count; i++)
                {
                    // The baton's ProcessId is switched to the current item before the business
                    // call, so anything that call records is tagged with this item's id.
                    moBaton.Messages.ProcessId = (int)oWorkFlowTeamMasterRequest.wfTeamMaster[i].PROCESS_ID;
                    DCReturnCode = moMaster.ObsoleteWFTeamMaster(oWorkFlowTeamMasterRequest.wfTeamMaster[i]);
                    // ProcessStatus is overwritten on every pass, so after the loop it holds only
                    // the last item's code; for three items returning Success, Failure, Success
                    // the final status is Success.
                    moBaton.Messages.ProcessStatus = (int)DCReturnCode;
                }
            }
            catch (Exception oException)
            {
                // The exception text becomes the single parameter for message number 1 of the
                // master gateway module.
                laMessage = new List<string>();
                laMessage.Add(oException.Message);

                // The message is added as a UI message carrying WFTeamManagementFailed, while the
                // line below sets ProcessStatus to the generic Failure code, so the two codes
                // differ.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERGATEWAYWEBAPI, 1, laMessage), "", -1, -1, "", 1, null, MessageType.UI, null, ReturnCode.WFTeamManagementFailed);
                // This replaces any status left by items already processed in the loop, so an
                // exception on the third item reports Failure for the whole call.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                // Runs on every exit path: normal completion, the early token-rejection return,
                // and after a caught exception.
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Exit);

                CTools oTool = new CTools(ref moBaton);

                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                // ManageScheduledProcess(false) is called after every request, whatever its
                // outcome.
                oUtility.ManageScheduledProcess(false);
                // ExitHandler runs last so it sees the final ProcessStatus and every message added
                // above; it receives the detail list by ref, and whatever list the variable holds
                // afterwards is the one attached.
                oTool.ExitHandler(null, ref moProcessDetail);

                // Assigned before the local is nulled, so the response keeps its reference to the
                // list.
                oProcessResponse.ProcessDetails = moProcessDetail;

                // Nulling these locals only drops the references; the response already holds the
                // process details.
                loAccessControl = null;
                moDiagnosis = null;
                moMaster = null;
                moProcessDetail = null;
            }

            return oProcessResponse;
        }


        /// <summary>
        /// Get Work flow Team Master
        /// </summary>
        /// <param name="oDataRequest"></param>
        /// <returns></returns>
        [Obsolete("This method is deprecated and will be removed in a future release. Please use Activity/GetActivityTeamMasterDetails API instead.", true)]
        public DataResponse GetWFTeamDetails(DataRequest oDataRequest)
        {
            // Fresh baton per call, shared by ref with every helper below, as in the write
            // methods.
            moBaton = new CBaton();

            CAccessControl loAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics moDiagnosis = new CDiagnostics(ref moBaton);

            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster moMaster = null;
            List<string> laMessage = null;
            List<ProcessDetail> moProcessDetail = new List<ProcessDetail>();

            string mcBizXml = string.Empty;
            bool blnExpired = false;

            try
            {
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oDataResponse.Token = oDataRequest.Token;

                // Same login check as the write methods, but on rejection no ProcessStatus is set
                // before returning and DataList stays unset.
                if (loAccessControl.ManageLogin(oDataResponse.Token, ref blnExpired, true, Modules.ALL, SubModules.ALL, false) == ReturnCode.TokenInvalid)
                {
                    if (blnExpired == true)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }

                // Created only after the token passes, unlike the write methods, which build it up
                // front.
                moMaster = new PelvaNix.CMaster(ref moBaton);

                moBaton.Messages.ProcessId = 1; //Mandatory field
                
                // Only DataList is copied from the business response; any other fields it carries
                // are not passed on. If the business call returns null, reading DataList throws
                // and the catch block records the failure.
                oDataResponse.DataList = moMaster.GetWFTeamDetails(oDataRequest).DataList;                

                // Set only after the data was fetched, so Success is never reported when the fetch
                // threw.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Success; //Mandatory field
            }
            catch (Exception oException)
            {
                laMessage = new List<string>();
                laMessage.Add(oException.Message);

                // Unlike the write methods, this catch adds a message with ReturnCode.Failure but
                // does not set ProcessStatus, and DataList is left unset.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERGATEWAYWEBAPI, 1, laMessage), "", -1, -1, "", 1, null, MessageType.UI, null, ReturnCode.Failure);
            }
            finally
            {
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Exit);

                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                // Same closing sequence as every method here: ManageScheduledProcess(false), then
                // ExitHandler fills the detail list that goes on the response.
                oUtility.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref moProcessDetail);

                oDataResponse.ProcessDetails = moProcessDetail;

                loAccessControl = null;
                moDiagnosis = null;
                moProcessDetail = null;
            }

            return oDataResponse;
        }

        /// <summary>
        /// Get Work flow Team List
        /// </summary>
        /// <param name="oDataRequest"></param>
        /// <returns></returns>
        [Obsolete("This method is deprecated and will be removed in a future release. Please use Activity/GetActivityTeamMasterDetails API instead.", true)]
        public DataResponse GetWFTeamList(DataRequest oDataRequest)
        {
            // Same flow as GetWFTeamDetails; only the business method called differs.
            moBaton = new CBaton();

            CAccessControl loAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics moDiagnosis = new CDiagnostics(ref moBaton);

            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster moMaster = null;
            List<string> laMessage = null;
            List<ProcessDetail> moProcessDetail = new List<ProcessDetail>();

            string mcBizXml = string.Empty;
            bool blnExpired = false;

            try
            {
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oDataResponse.Token = oDataRequest.Token;

                if (loAccessControl.ManageLogin(oDataResponse.Token, ref blnExpired, true, Modules.ALL, SubModules.ALL, false) == ReturnCode.TokenInvalid)
                {
                    if (blnExpired == true)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }

                moMaster = new PelvaNix.CMaster(ref moBaton);

                moBaton.Messages.ProcessId = 1; //Mandatory field

                // Team list rows come from moMaster.GetWFTeamList; as above, only DataList is kept
                // and a null response ends in the catch block.
                oDataResponse.DataList = moMaster.GetWFTeamList(oDataRequest).DataList;

                moBaton.Messages.ProcessStatus = (int)ReturnCode.Success; //Mandatory field
            }
            catch (Exception oException)
            {
                laMessage = new List<string>();
                laMessage.Add(oException.Message);

                // Failure is recorded as a message only; ProcessStatus is not set on this path.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERGATEWAYWEBAPI, 1, laMessage), "", -1, -1, "", 1, null, MessageType.UI, null, ReturnCode.Failure);
            }
            finally
            {
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Exit);

                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref moProcessDetail);

                oDataResponse.ProcessDetails = moProcessDetail;

                loAccessControl = null;
                moDiagnosis = null;
                moProcessDetail = null;
            }

            return oDataResponse;
        }

        /// <summary>
        /// Create Calendar Master
        /// </summary>
        /// <param name="oCalendarMasterRequest"></param>
        /// <returns></returns>
        public ProcessResponse CreateCalendarMaster(CalendarMasterRequest oCalendarMasterRequest)
        {
            // Status used when login fails; replaced by each calendar item's result inside the
            // loop.
            ReturnCode DCReturnCode = ReturnCode.CalendarManagementFailed;
            moBaton = new CBaton();

            CAccessControl loAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics moDiagnosis = new CDiagnostics(ref moBaton);

            PelvaNix.CMaster moMaster = new PelvaNix.CMaster(ref moBaton);

            List<ProcessDetail> moProcessDetail = new List<ProcessDetail>();

            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> laMessage = null;
            bool blnExpired = false;
            int i;

            try
            {
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oProcessResponse.Token = oCalendarMasterRequest.Token;

                // A TokenInvalid result ends the call with CalendarManagementFailed as the status,
                // and an expired token is also blanked in the response.
                if (loAccessControl.ManageLogin(oProcessResponse.Token, ref blnExpired, true, Modules.ALL, SubModules.ALL, false) == ReturnCode.TokenInvalid)
                {
                    if (blnExpired == true)
                        oProcessResponse.Token = string.Empty;

                    moBaton.Messages.ProcessStatus = (int)DCReturnCode;
                    return oProcessResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                // Calendar items are created in request order with the same baton; an empty list
                // leaves ProcessStatus untouched by the loop, and a null list throws into the
                // catch block.
                for (i = 0; i < oCalendarMasterRequest.calendarMaster.Count; i++)
                {
                    moBaton.Messages.ProcessId = (int)oCalendarMasterRequest.calendarMaster[i].PROCESS_ID;
                    // ProcessId is set first so this item's messages carry its id; the returned
                    // code then becomes the current ProcessStatus, leaving the last item's code in
                    // place when the loop ends.
                    DCReturnCode = moMaster.CreateCalendarMaster(oCalendarMasterRequest.calendarMaster[i]);
                    moBaton.Messages.ProcessStatus = (int)DCReturnCode;
                }
                
            }
            catch (Exception oException)
            {
                laMessage = new List<string>();
                laMessage.Add(oException.Message);

                // The loop stops at the first exception and this method undoes nothing for items
                // already handled; the message carries CalendarManagementFailed while
                // ProcessStatus becomes Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERGATEWAYWEBAPI, 1, laMessage), "", -1, -1, "", 1, null, MessageType.UI, null, ReturnCode.CalendarManagementFailed);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Exit);

                CTools oTool = new CTools(ref moBaton);

                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                // ExitHandler runs after the final status is set, and the list it leaves becomes
                // the response's ProcessDetails.
                oTool.ExitHandler(null, ref moProcessDetail);

                oProcessResponse.ProcessDetails = moProcessDetail;

                loAccessControl = null;
                moDiagnosis = null;
                moMaster = null;
                moProcessDetail = null;
            }

            return oProcessResponse;
        }

        /// <summary>
        /// Update Calendar Master
        /// </summary>
        /// <param name="oCalendarMasterRequest"></param>
        /// <returns></returns>
        public ProcessResponse UpdateCalendarMaster(CalendarMasterRequest oCalendarMasterRequest)
        {
            // Same flow as CreateCalendarMaster; only the business call inside the loop differs.
            ReturnCode DCReturnCode = ReturnCode.CalendarManagementFailed;
            moBaton = new CBaton();

            CAccessControl loAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics moDiagnosis = new CDiagnostics(ref moBaton);

            PelvaNix.CMaster moMaster = new PelvaNix.CMaster(ref moBaton);

            List<ProcessDetail> moProcessDetail = new List<ProcessDetail>();

            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> laMessage = null;
            bool blnExpired = false;
            int i;

            try
            {
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oProcessResponse.Token = oCalendarMasterRequest.Token;

                // Rejection leaves CalendarManagementFailed as the status; the finally block still
                // runs and attaches process details.
                if (loAccessControl.ManageLogin(oProcessResponse.Token, ref blnExpired, true, Modules.ALL, SubModules.ALL, false) == ReturnCode.TokenInvalid)
                {
                    if (blnExpired == true)
                        oProcessResponse.Token = string.Empty;

                    moBaton.Messages.ProcessStatus = (int)DCReturnCode;
                    return oProcessResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                for (i = 0; i < oCalendarMasterRequest.calendarMaster.Count; i++)
                {
                    moBaton.Messages.ProcessId = (int)oCalendarMasterRequest.calendarMaster[i].PROCESS_ID;
                    // Each item goes to UpdateCalendarMaster in request order; the status after
                    // the loop is the last item's code, so an earlier failed update is not
                    // reflected in ProcessStatus.
                    DCReturnCode = moMaster.UpdateCalendarMaster(oCalendarMasterRequest.calendarMaster[i]);
                    moBaton.Messages.ProcessStatus = (int)DCReturnCode;
                }
            }
            catch (Exception oException)
            {
                laMessage = new List<string>();
                laMessage.Add(oException.Message);

                // An exception stops the remaining updates; Failure replaces whatever status the
                // earlier items left.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERGATEWAYWEBAPI, 1, laMessage), "", -1, -1, "", 1, null, MessageType.UI, null, ReturnCode.CalendarManagementFailed);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Exit);

                CTools oTool = new CTools(ref moBaton);

                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref moProcessDetail);

                oProcessResponse.ProcessDetails = moProcessDetail;

                loAccessControl = null;
                moDiagnosis = null;
                moMaster = null;
                moProcessDetail = null;
            }

            return oProcessResponse;
        }

        /// <summary>
        /// Remove Calendar Master
        /// </summary>
        /// <param name="oCalendarMasterRequest"></param>
        /// <returns></returns>
        public ProcessResponse RemoveCalendarMaster(CalendarMasterRequest oCalendarMasterRequest)
        {
            // Same flow as CreateCalendarMaster, calling RemoveCalendarMaster for each item.
            ReturnCode DCReturnCode = ReturnCode.CalendarManagementFailed;
            moBaton = new CBaton();

            CAccessControl loAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics moDiagnosis = new CDiagnostics(ref moBaton);

            PelvaNix.CMaster moMaster = new PelvaNix.CMaster(ref moBaton);

            List<ProcessDetail> moProcessDetail = new List<ProcessDetail>();

            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> laMessage = null;
            bool blnExpired = false;
            int i;

            try
            {
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oProcessResponse.Token = oCalendarMasterRequest.Token;

                // A TokenInvalid result returns before any removal is attempted, with
                // CalendarManagementFailed as the status.
                if (loAccessControl.ManageLogin(oProcessResponse.Token, ref blnExpired, true, Modules.ALL, SubModules.ALL, false) == ReturnCode.TokenInvalid)
                {
                    if (blnExpired == true)
                        oProcessResponse.Token = string.Empty;

                    moBaton.Messages.ProcessStatus = (int)DCReturnCode;
                    return oProcessResponse;
                }

                CTools oTools = new CTools(ref moBaton);

                for (i = 0; i < oCalendarMasterRequest.calendarMaster.Count; i++)
                {
                    moBaton.Messages.ProcessId = (int)oCalendarMasterRequest.calendarMaster[i].PROCESS_ID;
                    // Removals run in request order against one baton; as with create and update,
                    // only the last item's code remains in ProcessStatus.
                    DCReturnCode = moMaster.RemoveCalendarMaster(oCalendarMasterRequest.calendarMaster[i]);
                    moBaton.Messages.ProcessStatus = (int)DCReturnCode;
                }
            }
            catch (Exception oException)
            {
                laMessage = new List<string>();
                laMessage.Add(oException.Message);

                // Items removed before the exception are not restored here; the status becomes
                // Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERGATEWAYWEBAPI, 1, laMessage), "", -1, -1, "", 1, null, MessageType.UI, null, ReturnCode.CalendarManagementFailed);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Exit);

                CTools oTool = new CTools(ref moBaton);

                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref moProcessDetail);

                oProcessResponse.ProcessDetails = moProcessDetail;

                loAccessControl = null;
                moDiagnosis = null;
                moMaster = null;
                moProcessDetail = null;
            }

            return oProcessResponse;
        }

        /// <summary>
        /// Get Calendar Master Details
        /// </summary>
        /// <param name="oDataRequest"></param>
        /// <returns></returns>
        public DataResponse GetCalendarMasterDetails(DataRequest oDataRequest)
        {
            // Same read flow as GetWFTeamDetails, calling the calendar business method instead.
            moBaton = new CBaton();

            CAccessControl loAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics moDiagnosis = new CDiagnostics(ref moBaton);

            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster moMaster = null;
            List<string> laMessage = null;
            List<ProcessDetail> moProcessDetail = new List<ProcessDetail>();

            string mcBizXml = string.Empty;
            bool blnExpired = false;

            try
            {
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oDataResponse.Token = oDataRequest.Token;

                // On rejection the method returns with no ProcessStatus set and DataList unset; an
                // expired token is blanked.
                if (loAccessControl.ManageLogin(oDataResponse.Token, ref blnExpired, true, Modules.ALL, SubModules.ALL, false) == ReturnCode.TokenInvalid)
                {
                    if (blnExpired == true)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }

                moMaster = new PelvaNix.CMaster(ref moBaton);

                moBaton.Messages.ProcessId = 1; //Mandatory field

                // Only DataList is copied from the business response; a null response throws here
                // and is handled by the catch block.
                oDataResponse.DataList = moMaster.GetCalendarMasterDetails(oDataRequest).DataList;

                moBaton.Messages.ProcessStatus = (int)ReturnCode.Success; //Mandatory field
            }
            catch (Exception oException)
            {
                laMessage = new List<string>();
                laMessage.Add(oException.Message);

                // Failure is recorded as a UI message only; ProcessStatus is not set on this path.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERGATEWAYWEBAPI, 1, laMessage), "", -1, -1, "", 1, null, MessageType.UI, null, ReturnCode.Failure);
            }
            finally
            {
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Exit);

                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref moProcessDetail);

                oDataResponse.ProcessDetails = moProcessDetail;

                loAccessControl = null;
                moDiagnosis = null;
                moProcessDetail = null;
            }

            return oDataResponse;
        }

        /// <summary>
        /// Get Calendar Master List
        /// </summary>
        /// <param name="oDataRequest"></param>
        /// <returns></returns>
        public DataResponse GetCalendarMasterList(DataRequest oDataRequest)
        {
            // Same read flow as GetCalendarMasterDetails, but fetches the calendar list.
            moBaton = new CBaton();

            CAccessControl loAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics moDiagnosis = new CDiagnostics(ref moBaton);

            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster moMaster = null;
            List<string> laMessage = null;
            List<ProcessDetail> moProcessDetail = new List<ProcessDetail>();

            string mcBizXml = string.Empty;
            bool blnExpired = false;

            try
            {
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oDataResponse.Token = oDataRequest.Token;

                if (loAccessControl.ManageLogin(oDataResponse.Token, ref blnExpired, true, Modules.ALL, SubModules.ALL, false) == ReturnCode.TokenInvalid)
                {
                    if (blnExpired == true)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }

                moMaster = new PelvaNix.CMaster(ref moBaton);

                moBaton.Messages.ProcessId = 1; //Mandatory field

                // Only DataList is kept from moMaster.GetCalendarMasterList; the fixed ProcessId
                // above is used instead of any id from the request.
                oDataResponse.DataList = moMaster.GetCalendarMasterList(oDataRequest).DataList;

                moBaton.Messages.ProcessStatus = (int)ReturnCode.Success; //Mandatory field
            }
            catch (Exception oException)
            {
                laMessage = new List<string>();
                laMessage.Add(oException.Message);

                // Failure is recorded as a message only, leaving ProcessStatus and DataList unset.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERGATEWAYWEBAPI, 1, laMessage), "", -1, -1, "", 1, null, MessageType.UI, null, ReturnCode.Failure);
            }
            finally
            {
                moDiagnosis.WrenchDiagnosis(DiagnosisTrigger.Exit);

                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref moProcessDetail);

                oDataResponse.ProcessDetails = moProcessDetail;

                loAccessControl = null;
                moDiagnosis = null;
                moProcessDetail = null;
            }

            // Returned after finally has attached ProcessDetails; on a rejected token the response
            // may carry an empty Token and no DataList.
            return oDataResponse;
        }
    }
}
