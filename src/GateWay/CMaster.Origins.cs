/*
 * Exposes the origin-master operations through a common request pipeline: each method starts
 * diagnostics, copies the caller's token into the response and checks it with
 * CAccessControl.ManageLogin before anything else runs. Once the token passes, the work goes to
 * PelvaNix.CMaster: ManageOrigin saves the request's entries one at a time, while GetOriginList
 * and GetOriginDetails pass the whole DataRequest through and return its DataList. Every helper is
 * built over the same CBaton, so messages, process id and status written anywhere in one call end
 * up together. In every path the finally block closes diagnostics, calls
 * ManageScheduledProcess(false) and has ExitHandler fill the ProcessDetails returned to the
 * caller.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix.GateWay
{
    /// <summary>
    /// Gateway over PelvaNix.CMaster. Each public method builds its own CBaton and passes it
    /// by ref to every helper, so messages, status and diagnostics for one call gather in one
    /// place.
    /// </summary>
    public partial class CMaster
    {

        #region Origin

        /// <summary>
        /// In Request : Token, originMaster[]
        /// In Response : Token, ObjectInfo[]
        /// Purpose : Origin master entry
        /// </summary>
        public ProcessResponse ManageOrigin(OriginMasterRequest oOriginMasterRequest)
        {
            // Starts as Error, so an early return on a token failure reports Error without any
            // entry being processed.
            CEnumerator.ReturnCode ProcessStatus = CEnumerator.ReturnCode.Error;
            // Unlike the two read methods, this baton is a local rather than the moBaton field,
            // and it is shared by reference with every helper built below.
            CBaton loBaton = new CBaton();
            CAccessControl loAccessControl = new CAccessControl(ref loBaton);
            CTools loTools = new CTools(ref loBaton);
            CDiagnostics loDiagnostics = new CDiagnostics(ref loBaton);
            ProcessResponse loProcessResponse = new ProcessResponse();
            PelvaNix.CMaster loCMaster = new PelvaNix.CMaster(ref loBaton);
            List<ProcessDetail> loProcessDetailList = new List<ProcessDetail>();
            List<string> DynamicData = new List<string>();
            int liCounter = 0;
            bool lbTokenCreated = false;

            string TaskName = String.Empty;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartDiagnosis);
                loProcessResponse.Token = oOriginMasterRequest.Token;

                // Only TokenError stops the call here; any other return code from ManageLogin lets
                // processing go on.
                if (loAccessControl.ManageLogin(loProcessResponse.Token, ref lbTokenCreated, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL, false) == CEnumerator.ReturnCode.TokenError)
                {
                    // When ManageLogin reports through lbTokenCreated, the echoed token is cleared
                    // so the caller does not get it back.
                    if (lbTokenCreated)
                    {
                        loProcessResponse.Token = string.Empty;
                    }
                    loBaton.Messages.ProcessStatus = (int)ProcessStatus;
                    // Returning from inside the try still runs the finally block, so diagnostics
                    // are closed and process details are gathered on this path as well.
                    return loProcessResponse;
                }
                // A null originMaster list throws on Count and lands in the catch with Error
                // status; an empty list skips the loop and returns no ObjectInfo.
                for (liCounter = 0; liCounter < oOriginMasterRequest.originMaster.Count; liCounter++)
                {
                    // The process id is set before each save so that messages raised while saving
                    // this entry are tagged with its process.
                    loBaton.Messages.ProcessId = (int)oOriginMasterRequest.originMaster[liCounter].PROCESS_ID;

                    ProcessStatus = loCMaster.ManageOrigin(oOriginMasterRequest.originMaster[liCounter]);

                    if (ProcessStatus == CEnumerator.ReturnCode.CompletedSuccessfully)
                    {
                        // Only successful NEW operations produce an ObjectInfo; a successful
                        // update or any failure adds nothing, though later entries are still
                        // processed.
                        if (oOriginMasterRequest.originMaster[liCounter].OPERATION_ID == (int)CEnumerator.Operations.NEW)
                        {
                            // The list is created on first use, so ObjectInfo stays null when no
                            // entry is a successful NEW.
                            if (loProcessResponse.ObjectInfo == null)
                            {
                                loProcessResponse.ObjectInfo = new List<ObjectInfo>();
                            }
                            // ORIGIN_ID is read from the entry after loCMaster.ManageOrigin has
                            // run on it.
                            loProcessResponse.ObjectInfo.Add(new ObjectInfo
                            {
                                ObjectId = Convert.ToInt32(oOriginMasterRequest.originMaster[liCounter].ORIGIN_ID),
                                ProcessId = Convert.ToInt32(oOriginMasterRequest.originMaster[liCounter].PROCESS_ID)
                            });

                        }
                    }
                    // Overwritten on each pass, so after the loop the baton holds only the last
                    // entry's status; for three entries returning success, error and success it
                    // ends as CompletedSuccessfully.
                    loBaton.Messages.ProcessStatus = (int)ProcessStatus;
                }
            }
            catch (Exception ex)
            {
                // Entries saved before the exception are not rolled back here; the raw exception
                // text is stored and the whole call is marked Error.
                loBaton.Messages.Add(ex.Message);
                loBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Error;
            }
            finally
            {
                // Runs on success, on token failure and after an exception, so start and end
                // diagnosis always come in pairs.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndDiagnosis);
                PelvaNix.CUtility loUtility = new PelvaNix.CUtility(ref loBaton);
                loUtility.ManageScheduledProcess(false);
                // ExitHandler receives the detail list by ref and may replace it, which is why the
                // response takes the list only after this call.
                loTools.ExitHandler((ManageWEI)null, ref loProcessDetailList);
                loProcessResponse.ProcessDetails = loProcessDetailList;
                loAccessControl = null;
                loDiagnostics = null;
                loTools = null;
                loCMaster = null;
                loProcessDetailList = null;
            }
            return loProcessResponse;
        }

        /// <summary>
        /// In Request : Token
        /// In Response : Token,originMaster[]
        /// Purpose : Getting OriginList
        /// </summary>
        public DataResponse GetOriginList(DataRequest oDataRequest)
        {
            // This method assigns the shared moBaton field rather than a local, so the baton
            // belongs to the instance and is replaced on each call.
            moBaton = new CBaton();
            bool TokenStat = false;
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster loComp = new PelvaNix.CMaster(ref moBaton);
            List<string> lsDynamicMsgList = null;
            List<ProcessDetail> loProcessDetailList = new List<ProcessDetail>();
            string TaskName = string.Empty;
            CAccessControl loAccessControl = new CAccessControl(ref moBaton);
            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartDiagnosis);
                oDataResponse.Token = oDataRequest.Token;

                // Same token check as ManageOrigin; on TokenError the response carries no DataList
                // and the finally block still runs.
                if (loAccessControl.ManageLogin(oDataResponse.Token, ref TokenStat, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL, false) == CEnumerator.ReturnCode.TokenError)
                {
                    if (TokenStat)
                    {
                        oDataResponse.Token = string.Empty;
                    }
                    return oDataResponse;
                }
                // The baton is tagged with the DOCUMENT application id before the data call.
                moBaton.Messages.ProcessId = (int)CEnumerator.Applications.DOCUMENT;
                // Only DataList is copied from the component's response; its own token and process
                // details are not.
                oDataResponse.DataList = loComp.GetOriginList(oDataRequest).DataList;
            }
            catch (Exception loEx)
            {
                lsDynamicMsgList = new List<string>();
                lsDynamicMsgList.Add(loEx.Message);
                // The exception text becomes a dynamic argument to the MASTER/ORIGIN message
                // template, so the caller sees a formatted message rather than the bare text.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.MastersSubModule.ORIGIN, lsDynamicMsgList));

            }
            finally
            {
                // Cleanup mirrors ManageOrigin, except that CTools is built here over moBaton
                // instead of at the start of the method.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndDiagnosis);
                CTools loTool = new CTools(ref moBaton);
                PelvaNix.CUtility loUtility = new PelvaNix.CUtility(ref moBaton);
                loUtility.ManageScheduledProcess(false);
                // Process details are built from whatever messages moBaton gathered during this
                // call.
                loTool.ExitHandler((ManageWEI)null, ref loProcessDetailList);
                oDataResponse.ProcessDetails = loProcessDetailList;
                loDiagnostics = null;
                loComp = null;
                loAccessControl = null;
                loProcessDetailList = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// In Request : Token
        /// In Response : Token,DataList[]
        /// Purpose : Getting OriginDetails
        /// </summary>
        public DataResponse GetOriginDetails(DataRequest oDataRequest)
        {
            // Reassigns the same moBaton field as GetOriginList, so both methods share one
            // instance field.
            moBaton = new CBaton();
            bool TokenStat = false;
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster loComp = new PelvaNix.CMaster(ref moBaton);
            List<string> lsDynamicMsgList = null;
            List<ProcessDetail> loProcessDetailList = new List<ProcessDetail>();
            string TaskName = string.Empty;
            CAccessControl loAccessControl = new CAccessControl(ref moBaton);
            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartDiagnosis);
                oDataResponse.Token = oDataRequest.Token;

                if (loAccessControl.ManageLogin(oDataResponse.Token, ref TokenStat, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL, false) == CEnumerator.ReturnCode.TokenError)
                {
                    if (TokenStat)
                    {
                        oDataResponse.Token = string.Empty;
                    }
                    return oDataResponse;
                }
                moBaton.Messages.ProcessId = (int)CEnumerator.Applications.DOCUMENT;
                // Behaves like GetOriginList, except that the data comes from the component's
                // GetOriginDetails, given the full request.
                oDataResponse.DataList = loComp.GetOriginDetails(oDataRequest).DataList;
            }
            catch (Exception loEx)
            {
                lsDynamicMsgList = new List<string>();
                lsDynamicMsgList.Add(loEx.Message);
                // Failures are reported through the same MASTER/ORIGIN message as in
                // GetOriginList, with the exception text as its only dynamic value.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, (int)CEnumerator.MastersSubModule.ORIGIN, lsDynamicMsgList));
            }
            finally
            {
                // Runs on every exit path, so the response always carries process details built
                // from moBaton.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndDiagnosis);
                CTools loTool = new CTools(ref moBaton);
                PelvaNix.CUtility loUtility = new PelvaNix.CUtility(ref moBaton);
                loUtility.ManageScheduledProcess(false);
                loTool.ExitHandler((ManageWEI)null, ref loProcessDetailList);
                oDataResponse.ProcessDetails = loProcessDetailList;
                loDiagnostics = null;
                loComp = null;
                loAccessControl = null;
                loProcessDetailList = null;
            }
            return oDataResponse;
        }
        #endregion Origin
    }
}
