/*
 * Exposes service entry points that check a caller's token, pass the request to the matching
 * business class in PelvaNix or Wrench_Radar, and return that class's data or status inside a
 * DataResponse or ProcessResponse. Every public method follows one sequence: make a fresh CBaton,
 * build the access-control and diagnostics helpers on it, enable diagnosis, copy the request token
 * to the response, and call ManageLogin before any work. Business calls record their outcome on
 * that same baton through Messages.ProcessId and ProcessStatus. Exceptions raised inside the try
 * are turned into baton messages instead of reaching the caller. The finally block of every method
 * disables diagnosis, runs ManageScheduledProcess(false) and lets CTools.ExitHandler fill the
 * response's ProcessDetails, so this closing step also runs on an early return after a failed
 * login.
 */
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    namespace GateWay
    {
        /// <summary>
        /// Gateway for control-setting and directory-user requests, delegating each one to the
        /// business-layer class of the same name in the outer namespace.
        /// </summary>
        public class CUtility
        {
            #region /* DATA MEMBERS */
            /// <summary>
            /// Baton shared by the helpers of the current call; each public method replaces it with
            /// a new CBaton before building those helpers, so a baton given to the constructor
            /// below is not used by these methods.
            /// </summary>
            private CBaton moBaton = null;
            #endregion

            #region /* CLASS CONSTRUCTORS */
            public CUtility()
            {
            }
            /// <summary>
            /// Stores the caller's baton reference; the ref parameter is only read here, so a later
            /// reassignment of the caller's variable does not reach this field.
            /// </summary>
            public CUtility(ref CBaton roBaton)
            {
                moBaton = roBaton;
            }
            #endregion

            #region PUBLIC METHODS
            /// <summary>
            /// Saves each control setting in the request through PelvaNix.CUtility once the token
            /// passes ManageLogin, leaving ProcessStatus at the last saved setting's return code,
            /// at NoneOrFail for an empty list, or at Failure if an exception occurs.
            /// </summary>
            public ProcessResponse SaveControlSettings(ControlSettingRequest oControlSettingRequest)
            {
                moBaton = new CBaton();
                ProcessResponse oProcessResponse = new ProcessResponse();
                CEnumerator.ReturnCode eProcessReturnCode = CEnumerator.ReturnCode.NoneOrFail;
                // Both helpers take the baton by reference and are created before the try, so an
                // exception from their constructors goes to the caller and the finally block does
                // not run.
                CAccessControl moAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
                PelvaNix.CUtility moUtility = null;
                List<string> arrMessages = null;
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                string sNow = string.Empty;
                bool bFlushCache = false;
                int iFor = 0;

                try
                {
                    // Diagnosis is switched on before the login check so that the check and the
                    // business calls run with it enabled; the finally block switches it off again.
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enable);

                    // The token is copied before the login check so the response carries it back
                    // even when the check fails; a null request throws here and is reported by the
                    // catch block.
                    oProcessResponse.Token = oControlSettingRequest.Token;
                    // Status starts as NoneOrFail, which is what remains after a rejected login or
                    // an empty settings list.
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.NoneOrFail;

                    // ManageLogin checks the token and sets bFlushCache through its ref parameter;
                    // only a NoneOrFail result stops the request, and any other code lets it
                    // continue.
                    if (moAccessControl.ManageLogin(oControlSettingRequest.Token, ref bFlushCache, true) == CEnumerator.ReturnCode.NoneOrFail)
                    {
                        // When the login check asks for a cache flush, the token is blanked so the
                        // caller does not get it back.
                        if (bFlushCache)
                        {
                            oProcessResponse.Token = string.Empty;
                        }
                        // The response goes back with only its token (or an empty one); no setting
                        // is saved.
                        return oProcessResponse;
                    }

                    // The business-layer object is built on the same baton, so it and this method
                    // write to one message store.
                    moUtility = new PelvaNix.CUtility(ref moBaton);
                    // An exception from any item ends the loop: items before it have already been
                    // passed on, later ones are not attempted, and the catch block then sets
                    // Failure.
                    for (iFor = 0; iFor < oControlSettingRequest.oControlSettings.Count; iFor++)
                    {
                        // ProcessId is reassigned before each save and ProcessStatus after it;
                        // with three settings returning NonZeroSuccess, NoneOrFail and
                        // NonZeroSuccess, the status left after the loop is NonZeroSuccess, the
                        // last item's code.
                        moBaton.Messages.ProcessId = oControlSettingRequest.oControlSettings[iFor].PROCESS_ID.Value;
                        eProcessReturnCode = moUtility.SaveControlSettings(oControlSettingRequest.oControlSettings[iFor]);
                        moBaton.Messages.ProcessStatus = (int)eProcessReturnCode;
                    }

                }
                catch (Exception oException)
                {
                    // The exception text becomes the argument of DATAGATEWAY message 1 from
                    // CMsgManager, and the resulting message is added to the baton.
                    arrMessages = new List<string> { oException.Message };
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATAGATEWAY, 1, arrMessages));
                    // Failure replaces whatever status the loop had reached, so a partly completed
                    // run is reported as failed.
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
                }
                finally
                {
                    //Save logs in database.
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Disable);

                    // CTools and the scheduler are built on this call's baton only after diagnosis
                    // has been disabled.
                    CTools moTools = new CTools(ref moBaton);
                    // The fully qualified name is needed because this gateway class is also called
                    // CUtility. The short name would resolve to this class, not to the
                    // business-logic class in PelvaNix.
                    PelvaNix.CUtility moScheduler = new PelvaNix.CUtility(ref moBaton);
                    moScheduler.ManageScheduledProcess(false);
                    // ExitHandler gets null as its first argument and fills the list passed by
                    // ref; the list was created empty at the top of the method, so it is not null
                    // when passed here.
                    moTools.ExitHandler(null, ref lstProcessDetail);
                    // The response keeps this list reference, so setting lstProcessDetail to null
                    // below does not clear ProcessDetails.
                    oProcessResponse.ProcessDetails = lstProcessDetail;

                    //Free up memory.
                    moDiagnostics = null;
                    // Clearing the parameter only drops this method's copy of the reference; the
                    // caller's request object is left as it is.
                    oControlSettingRequest = null;
                    moAccessControl = null;
                    lstProcessDetail = null;
                }

                return oProcessResponse;
            }

            /// <summary>
            /// Returns the control settings fetched by PelvaNix.CUtility for an accepted token,
            /// under process id FetchControlSettings; ProcessStatus becomes NonZeroSuccess only
            /// when the fetch and the read of its DataList both complete.
            /// </summary>
            public DataResponse GetControlSettings(DataRequest oDataRequest)
            {
                moBaton = new CBaton();
                CAccessControl moAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
                DataResponse oDataResponse = new DataResponse();
                PelvaNix.CUtility moUtility = null;
                List<string> arrMessages = null;
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                string sNow = string.Empty;
                bool bFlushCache = false;

                try
                {
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enable);
                    oDataResponse.Token = oDataRequest.Token;

                    // Unlike SaveControlSettings, no status is set before this check, so a
                    // rejected login leaves ProcessStatus as the fresh baton holds it.
                    if (moAccessControl.ManageLogin(oDataResponse.Token, ref bFlushCache, true) == CEnumerator.ReturnCode.NoneOrFail)
                    {
                        if (bFlushCache)
                        {
                            oDataResponse.Token = string.Empty;
                        }
                        return oDataResponse;
                    }

                    moUtility = new PelvaNix.CUtility(ref moBaton);
                    // Id and NoneOrFail are set before the fetch, so if the fetch throws, the
                    // baton still holds this process id with NoneOrFail; the catch block here does
                    // not change the status.
                    moBaton.Messages.ProcessId = (int)CEnumerator.Process.FetchControlSettings;
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.NoneOrFail;

                    // Only DataList is copied from the business response; if GetControlSettings
                    // returns null, reading DataList throws and the catch block records it.
                    oDataResponse.DataList = moUtility.GetControlSettings(oDataRequest).DataList;
                    // Reached only when the assignment above did not throw.
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.NonZeroSuccess;

                }
                catch (Exception oException)
                {
                    arrMessages = new List<string> { oException.Message };
                    // Logged as DATAGATEWAY message 1; unlike SaveControlSettings, the status is
                    // not moved to Failure.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATAGATEWAY, 1, arrMessages));
                }
                finally
                {
                    //Save logs in database.
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Disable);

                    CTools moTools = new CTools(ref moBaton);
                    PelvaNix.CUtility moScheduler = new PelvaNix.CUtility(ref moBaton);
                    moScheduler.ManageScheduledProcess(false);
                    // Runs on every exit path, so a rejected login still gets ProcessDetails
                    // filled.
                    moTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    //Free up memory.
                    moDiagnostics = null;
                    oDataRequest = null;
                    moAccessControl = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }

            /// <summary>
            /// Returns the user list fetched by PelvaNix.CUtility for an accepted token, following
            /// the same steps as GetControlSettings but under process id
            /// FetchWindowsActiveDirectoryUserList.
            /// </summary>
            public DataResponse GetWindowsActiveDirectoryUserList(DataRequest odataRequest)
            {
                moBaton = new CBaton();
                CAccessControl moAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
                DataResponse oDataResponse = new DataResponse();
                PelvaNix.CUtility moUtility = null;
                List<string> arrMessages = null;
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                string sNow = string.Empty;
                bool bFlushCache = false;

                try
                {
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enable);
                    oDataResponse.Token = odataRequest.Token;

                    // Same short ManageLogin form as the other fetch methods; a NoneOrFail result
                    // ends the request with no data.
                    if (moAccessControl.ManageLogin(oDataResponse.Token, ref bFlushCache, true) == CEnumerator.ReturnCode.NoneOrFail)
                    {
                        if (bFlushCache)
                        {
                            oDataResponse.Token = string.Empty;
                        }
                        return oDataResponse;
                    }

                    moUtility = new PelvaNix.CUtility(ref moBaton);
                    // Set before the fetch so that, if it throws, the baton keeps this id with
                    // status NoneOrFail.
                    moBaton.Messages.ProcessId = (int)CEnumerator.Process.FetchWindowsActiveDirectoryUserList;
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.NoneOrFail;

                    // Only the DataList of the business response is passed back; any other content
                    // of that response is dropped.
                    oDataResponse.DataList = moUtility.GetWindowsActiveDirectoryUserList(odataRequest).DataList;
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.NonZeroSuccess;

                }
                catch (Exception oException)
                {
                    arrMessages = new List<string> { oException.Message };
                    // The exception is logged as DATAGATEWAY message 1 and the status stays
                    // NoneOrFail.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATAGATEWAY, 1, arrMessages));
                }
                finally
                {
                    //Save logs in database.
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Disable);

                    CTools moTools = new CTools(ref moBaton);
                    PelvaNix.CUtility moScheduler = new PelvaNix.CUtility(ref moBaton);
                    // Called with false on every exit, as in each gateway method of this file.
                    moScheduler.ManageScheduledProcess(false);
                    moTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    //Free up memory.
                    moDiagnostics = null;
                    odataRequest = null;
                    moAccessControl = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }

            #endregion
        }
        /// <summary>
        /// Gateway for work-breakdown-structure task rules, delegating to
        /// PelvaNix.CWorkBreakdownStructure.
        /// </summary>
        public class CWorkBreakdownStructure
        {
            #region /* DATA MEMBERS */
            /// <summary>
            /// Replaced with a new CBaton at the start of each call, before the helpers are built
            /// on it.
            /// </summary>
            private CBaton moBaton = null;
            #endregion

            #region PUBLIC METHODS
            /// <summary>
            /// Returns the task rule list for an accepted token under process id FetchTaskRule;
            /// unlike most fetch methods here, it adds the raw exception text to the baton instead
            /// of a DATAGATEWAY message.
            /// </summary>
            public DataResponse GetWBSTaskRuleList(DataRequest oDataRequest)
            {
                moBaton = new CBaton();
                bool bFlushCache = false;
                string sUser = string.Empty;
                string sNow = string.Empty;
                string sToken = string.Empty;
                CAccessControl moAccessControl = new CAccessControl(ref moBaton);
                CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
                // The business object is built before the try on the new baton, so it shares that
                // baton, and a failure in its constructor is not caught by this method.
                PelvaNix.CWorkBreakdownStructure moWBS = new PelvaNix.CWorkBreakdownStructure(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.NoneOrFail;
                List<string> arrMessages = null;
                DataResponse oDataResponse = new DataResponse();

                try
                {
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enable);
                    oDataResponse.Token = oDataRequest.Token;

                    if (moAccessControl.ManageLogin(oDataResponse.Token, ref bFlushCache, true) == CEnumerator.ReturnCode.NoneOrFail)
                    {
                        if (bFlushCache)
                        {
                            oDataResponse.Token = string.Empty;
                        }
                        // A rejected login writes NoneOrFail explicitly, since eReturnCode has not
                        // changed from its initial value at this point.
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oDataResponse;
                    }

                    CTools moTools = new CTools(ref moBaton);
                    // ProcessId is set before the fetch, so a thrown fetch leaves the baton with
                    // this id but no status written by this method.
                    moBaton.Messages.ProcessId = (int)CEnumerator.Process.FetchTaskRule;
                    oDataResponse.DataList = moWBS.GetWBSTaskRuleList(oDataRequest).DataList;
                    // NonZeroSuccess is written only after DataList has been assigned.
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.NonZeroSuccess;
                }
                catch (Exception oException)
                {
                    // The raw message is added and the status is left as it was.
                    moBaton.Messages.Add(oException.Message);
                }
                finally
                {
                    //Save logs in database.
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Disable);

                    CTools moTools = new CTools(ref moBaton);
                    PelvaNix.CUtility moScheduler = new PelvaNix.CUtility(ref moBaton);
                    moScheduler.ManageScheduledProcess(false);
                    moTools.ExitHandler(null, ref lstProcessDetail);
                    // The same list object is handed to the response before the local references
                    // are cleared below.
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    //Free up memory.
                    moAccessControl = null;
                    moDiagnostics = null;
                }

                return oDataResponse;
            }
            #endregion
        }
        /// <summary>
        /// Gateway for the radar diagnostics features; each method delegates to one
        /// Wrench_Radar.CRadarDiagnostics call made on that method's own baton.
        /// </summary>
        public class CRadar
        {
            #region /* DATA MEMBERS */
            private CBaton moBaton = null;
            #endregion

            #region PUBLIC METHODS

            /// <summary>
            /// Returns diagnostics details for an accepted token under process id
            /// FetchRadarDiagnosticsDetails; this method sets no ProcessStatus, on success or on
            /// failure.
            /// </summary>
            public DataResponse GetDiagnosticsDetails(DataRequest oGetDiagnosticsDetailsRequest)
            {
                moBaton = new CBaton();
                bool bFlushCache = false;
                CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
                // Built on the same baton as the access and diagnostics helpers, so all three
                // share one message store.
                Wrench_Radar.CRadarDiagnostics moRadarDiagnostics = new Wrench_Radar.CRadarDiagnostics(ref moBaton);
                DataResponse oDataResponse = new DataResponse();
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                string sNow = string.Empty;
                CAccessControl moAccessControl = new CAccessControl(ref moBaton);

                try
                {
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enable);
                    oDataResponse.Token = oGetDiagnosticsDetailsRequest.Token;

                    // Short ManageLogin form, used by the read-only radar methods; the
                    // process-style methods below pass the longer form.
                    if (moAccessControl.ManageLogin(oDataResponse.Token, ref bFlushCache, true) == CEnumerator.ReturnCode.NoneOrFail)
                    {
                        if (bFlushCache)
                        {
                            oDataResponse.Token = string.Empty;
                        }
                        return oDataResponse;
                    }
                    moBaton.Messages.ProcessId = (int)CEnumerator.Process.FetchRadarDiagnosticsDetails;
                    // Only DataList is copied; a null business response makes this line throw,
                    // which the catch block records.
                    oDataResponse.DataList = moRadarDiagnostics.GetDiagnosticsDetails(oGetDiagnosticsDetailsRequest).DataList;

                }
                catch (Exception oException)
                {
                    List<string> arrMessages = new List<string> { oException.Message };
                    // Exception text is wrapped as DATAGATEWAY message 1, matching the other fetch
                    // methods.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATAGATEWAY, 1, arrMessages));
                }
                finally
                {
                    //Save logs in database.
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Disable);

                    CTools moTools = new CTools(ref moBaton);
                    PelvaNix.CUtility moScheduler = new PelvaNix.CUtility(ref moBaton);
                    moScheduler.ManageScheduledProcess(false);
                    moTools.ExitHandler(null, ref lstProcessDetail);
                    // Filled by ExitHandler just above; setting the local to null afterwards
                    // leaves the response's reference intact.
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    //Free up memory.
                    moDiagnostics = null;
                    moRadarDiagnostics = null;
                    moAccessControl = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }

            /// <summary>
            /// Runs the radar re-index for a token that passes the RADIAR_DIAGNOSTIC_MODEL access
            /// check and stores the returned code as ProcessStatus; this method sets no ProcessId.
            /// </summary>
            public ProcessResponse ProcessReIndex(DataRequest oReIndexProcessRequest)
            {
                moBaton = new CBaton();
                bool bFlushCache = false;
                string sUser = string.Empty;
                string sNow = string.Empty;
                string sToken = string.Empty;
                CAccessControl moAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oProcessResponse = new ProcessResponse();
                CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
                Wrench_Radar.CRadarDiagnostics moRadarDiagnostics = new Wrench_Radar.CRadarDiagnostics(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.NoneOrFail;
                List<string> arrMessages = null;

                try
                {
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enable);
                    oProcessResponse.Token = oReIndexProcessRequest.Token;

                    // The longer overload also passes Modules.ALL, submodule
                    // RADIAR_DIAGNOSTIC_MODEL and false; ProcessDiagnostics and
                    // ConfigureRadarActivities use the same arguments, while the read-only radar
                    // methods use the short form.
                    if (moAccessControl.ManageLogin(oProcessResponse.Token, ref bFlushCache, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.RADIAR_DIAGNOSTIC_MODEL, false) == CEnumerator.ReturnCode.NoneOrFail)
                    {
                        if (bFlushCache)
                        {
                            oProcessResponse.Token = string.Empty;
                        }
                        // NoneOrFail is written because eReturnCode still holds its initial value
                        // here.
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oProcessResponse;
                    }

                    CTools moTools = new CTools(ref moBaton);
                    // The radar layer's return code is stored unchanged, so whatever code it
                    // returns is what the baton records.
                    eReturnCode = moRadarDiagnostics.ProcessReIndex(oReIndexProcessRequest);
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }
                catch (Exception oException)
                {
                    // The status is not set here, so an exception during the re-index leaves
                    // ProcessStatus without a value from this method.
                    moBaton.Messages.Add(oException.Message);
                }
                finally
                {
                    //Save logs in database.
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Disable);

                    CTools moTools = new CTools(ref moBaton);
                    PelvaNix.CUtility moScheduler = new PelvaNix.CUtility(ref moBaton);
                    // Runs after diagnosis is disabled and before ExitHandler, in the same order
                    // as every other method.
                    moScheduler.ManageScheduledProcess(false);
                    moTools.ExitHandler(null, ref lstProcessDetail);
                    oProcessResponse.ProcessDetails = lstProcessDetail;

                    //Free up memory.
                    moAccessControl = null;
                    moDiagnostics = null;
                    moRadarDiagnostics = null;
                    lstProcessDetail = null;
                }

                return oProcessResponse;
            }

            /// <summary>
            /// Runs the radar diagnostics process for a token that passes the
            /// RADIAR_DIAGNOSTIC_MODEL access check, storing the returned code as ProcessStatus;
            /// like ProcessReIndex it sets no ProcessId.
            /// </summary>
            public ProcessResponse ProcessDiagnostics(DataRequest oProcessDiagnosticsRequest)
            {
                moBaton = new CBaton();
                bool bFlushCache = false;
                string sUser = string.Empty;
                string sNow = string.Empty;
                string sToken = string.Empty;
                CAccessControl moAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oProcessResponse = new ProcessResponse();
                CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
                Wrench_Radar.CRadarDiagnostics moRadarDiagnostics = new Wrench_Radar.CRadarDiagnostics(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.NoneOrFail;
                List<string> arrMessages = null;

                try
                {
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enable);
                    oProcessResponse.Token = oProcessDiagnosticsRequest.Token;

                    // Same access arguments as ProcessReIndex; a NoneOrFail result returns at once
                    // with status NoneOrFail.
                    if (moAccessControl.ManageLogin(oProcessResponse.Token, ref bFlushCache, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.RADIAR_DIAGNOSTIC_MODEL, false) == CEnumerator.ReturnCode.NoneOrFail)
                    {
                        if (bFlushCache)
                        {
                            oProcessResponse.Token = string.Empty;
                        }
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oProcessResponse;
                    }

                    CTools moTools = new CTools(ref moBaton);
                    // The result is written straight to ProcessStatus with no translation.
                    eReturnCode = moRadarDiagnostics.ProcessDiagnostics(oProcessDiagnosticsRequest);
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }
                catch (Exception oException)
                {
                    // The raw exception text is added; the status stays as it was before the call.
                    moBaton.Messages.Add(oException.Message);
                }
                finally
                {
                    //Save logs in database.
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Disable);

                    CTools moTools = new CTools(ref moBaton);
                    PelvaNix.CUtility moScheduler = new PelvaNix.CUtility(ref moBaton);
                    moScheduler.ManageScheduledProcess(false);
                    moTools.ExitHandler(null, ref lstProcessDetail);
                    // The response receives the list filled by ExitHandler on every exit path,
                    // including a rejected login.
                    oProcessResponse.ProcessDetails = lstProcessDetail;

                    //Free up memory.
                    moAccessControl = null;
                    moDiagnostics = null;
                    moRadarDiagnostics = null;
                    lstProcessDetail = null;
                }

                return oProcessResponse;
            }
            /// <summary>
            /// Returns radar activities under process id FetchRadarActivities; like
            /// GetDiagnosticsDetails, it uses the short login check and sets no ProcessStatus.
            /// </summary>
            public DataResponse GetActivities(DataRequest oGetActivitiesRequest)
            {
                moBaton = new CBaton();
                bool bFlushCache = false;
                CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
                Wrench_Radar.CRadarDiagnostics moRadarDiagnostics = new Wrench_Radar.CRadarDiagnostics(ref moBaton);
                DataResponse oDataResponse = new DataResponse();
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                string sNow = string.Empty;
                CAccessControl moAccessControl = new CAccessControl(ref moBaton);

                try
                {
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enable);
                    oDataResponse.Token = oGetActivitiesRequest.Token;

                    // A NoneOrFail result ends the request with only the token in the response,
                    // blanked when bFlushCache is set.
                    if (moAccessControl.ManageLogin(oDataResponse.Token, ref bFlushCache, true) == CEnumerator.ReturnCode.NoneOrFail)
                    {
                        if (bFlushCache)
                        {
                            oDataResponse.Token = string.Empty;
                        }
                        return oDataResponse;
                    }
                    moBaton.Messages.ProcessId = (int)CEnumerator.Process.FetchRadarActivities;
                    // Only the DataList of the radar response is passed on to the caller.
                    oDataResponse.DataList = moRadarDiagnostics.GetActivities(oGetActivitiesRequest).DataList;

                }
                catch (Exception oException)
                {
                    List<string> arrMessages = new List<string> { oException.Message };
                    // The exception text becomes the argument of DATAGATEWAY message 1.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATAGATEWAY, 1, arrMessages));
                }
                finally
                {
                    //Save logs in database.
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Disable);

                    CTools moTools = new CTools(ref moBaton);
                    PelvaNix.CUtility moScheduler = new PelvaNix.CUtility(ref moBaton);
                    moScheduler.ManageScheduledProcess(false);
                    moTools.ExitHandler(null, ref lstProcessDetail);
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    //Free up memory.
                    moDiagnostics = null;
                    moRadarDiagnostics = null;
                    moAccessControl = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }
            /// <summary>
            /// Passes each activity process in the request to
            /// CRadarDiagnostics.ConfigureRadarActivities, with the item's
            /// ActivityHeader.OPERATION_ID as ProcessId, and reports Failure if any item throws.
            /// </summary>
            public ProcessResponse ConfigureRadarActivities(Wrench_DataContract.Radar.ActivityProcessRequest oConfigureRadarActivitiesRequest)
            {
                moBaton = new CBaton();
                bool bFlushCache = false;
                string sUser = string.Empty;
                string sNow = string.Empty;
                string sToken = string.Empty;
                CAccessControl moAccessControl = new CAccessControl(ref moBaton);
                ProcessResponse oProcessResponse = new ProcessResponse();
                CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
                Wrench_Radar.CRadarDiagnostics moRadarDiagnostics = new Wrench_Radar.CRadarDiagnostics(ref moBaton);
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.NoneOrFail;
                List<string> arrMessages = null;
                int iFor = 0;

                try
                {
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enable);
                    oProcessResponse.Token = oConfigureRadarActivitiesRequest.Token;

                    // Uses the same RADIAR_DIAGNOSTIC_MODEL access arguments as ProcessReIndex.
                    if (moAccessControl.ManageLogin(oProcessResponse.Token, ref bFlushCache, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.RADIAR_DIAGNOSTIC_MODEL, false) == CEnumerator.ReturnCode.NoneOrFail)
                    {
                        if (bFlushCache)
                        {
                            oProcessResponse.Token = string.Empty;
                        }
                        // NoneOrFail is written because no item has been processed yet.
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                        return oProcessResponse;
                    }

                    CTools moTools = new CTools(ref moBaton);
                    // With an empty ActivityProcess list nothing is configured and, unlike
                    // SaveControlSettings, no status is written, since none is set before the
                    // loop.
                    for (iFor = 0; iFor < oConfigureRadarActivitiesRequest.ActivityProcess.Count; iFor++)
                    {
                        // Each pass overwrites ProcessId and ProcessStatus, so two activities
                        // returning NonZeroSuccess then NoneOrFail leave NoneOrFail as the final
                        // status.
                        moBaton.Messages.ProcessId = oConfigureRadarActivitiesRequest.ActivityProcess[iFor].ActivityHeader.OPERATION_ID.Value;
                        eReturnCode = moRadarDiagnostics.ConfigureRadarActivities(oConfigureRadarActivitiesRequest.ActivityProcess[iFor]);
                        moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    }
                }
                catch (Exception oException)
                {
                    // An exception stops the remaining activities; those already passed on are not
                    // undone here, and Failure replaces the status the loop had reached.
                    moBaton.Messages.Add(oException.Message);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
                }
                finally
                {
                    //Save logs in database.
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Disable);

                    CTools moTools = new CTools(ref moBaton);
                    PelvaNix.CUtility moScheduler = new PelvaNix.CUtility(ref moBaton);
                    moScheduler.ManageScheduledProcess(false);
                    moTools.ExitHandler(null, ref lstProcessDetail);
                    // ProcessDetails is set even when the loop was cut short, so the caller still
                    // gets the details ExitHandler produced.
                    oProcessResponse.ProcessDetails = lstProcessDetail;

                    //Free up memory.
                    moAccessControl = null;
                    moDiagnostics = null;
                    moRadarDiagnostics = null;
                    lstProcessDetail = null;
                }

                return oProcessResponse;
            }

            /// <summary>
            /// Fetches error logs through CRadarDiagnostics.DownloadErrorlogs under process id
            /// FetchErrorLogsToCache and returns only their DataList; no ProcessStatus is set.
            /// </summary>
            public DataResponse DownloadErrorlogs(DataRequest oDownloadErrorlogsRequest)
            {
                moBaton = new CBaton();
                bool bFlushCache = false;
                CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
                Wrench_Radar.CRadarDiagnostics moRadarDiagnostics = new Wrench_Radar.CRadarDiagnostics(ref moBaton);
                DataResponse oDataResponse = new DataResponse();
                List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
                string sNow = string.Empty;
                CAccessControl moAccessControl = new CAccessControl(ref moBaton);

                try
                {
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enable);
                    oDataResponse.Token = oDownloadErrorlogsRequest.Token;

                    // Short login check, as in the other read-only radar methods.
                    if (moAccessControl.ManageLogin(oDataResponse.Token, ref bFlushCache, true) == CEnumerator.ReturnCode.NoneOrFail)
                    {
                        if (bFlushCache)
                        {
                            oDataResponse.Token = string.Empty;
                        }
                        return oDataResponse;
                    }
                    moBaton.Messages.ProcessId = (int)CEnumerator.Process.FetchErrorLogsToCache;
                    // A null business response makes reading DataList throw, and the catch block
                    // records it.
                    oDataResponse.DataList = moRadarDiagnostics.DownloadErrorlogs(oDownloadErrorlogsRequest).DataList;

                }
                catch (Exception oException)
                {
                    List<string> arrMessages = new List<string> { oException.Message };
                    // Logged as DATAGATEWAY message 1 with the exception text as its argument.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATAGATEWAY, 1, arrMessages));
                }
                finally
                {
                    //Save logs in database.
                    moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Disable);

                    CTools moTools = new CTools(ref moBaton);
                    PelvaNix.CUtility moScheduler = new PelvaNix.CUtility(ref moBaton);
                    moScheduler.ManageScheduledProcess(false);
                    moTools.ExitHandler(null, ref lstProcessDetail);
                    // Assigned before the locals are cleared, so the details survive in the
                    // response.
                    oDataResponse.ProcessDetails = lstProcessDetail;

                    //Free up memory.
                    moDiagnostics = null;
                    moRadarDiagnostics = null;
                    moAccessControl = null;
                    lstProcessDetail = null;
                }

                return oDataResponse;
            }
            #endregion
        }
    }
}
