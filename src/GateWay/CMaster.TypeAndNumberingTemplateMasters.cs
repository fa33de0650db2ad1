/*
 * Exposes gateway entry points that check a caller's token and then pass type master, numbering
 * template and distribution list requests to the business-layer PelvaNix.CMaster or
 * CNumberGenerator. Each call first replaces the shared moBaton field with a new CBaton and builds
 * every helper on it by reference, so access control, diagnostics, the worker and the exit handler
 * all share one message state. The order is fixed: API diagnosis, login check, the work, then in
 * finally the APIReturn diagnosis, ManageScheduledProcess(false) and ExitHandler, whose process
 * details are attached to the response. Write calls loop over request items and record each item's
 * process id and result on the baton, while read calls copy only the DataList from the worker's
 * response.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;

namespace PelvaNix.GateWay
{
    public partial class CMaster
    {
        /// <summary>
        /// Applies PelvaNix.CMaster.UpdateTypeMaster to every entry of typeMasters in list order,
        /// after a successful login, and returns the token plus the process details gathered by the
        /// exit handler rather than a per-item result list.
        /// </summary>
        public ProcessResponse UpdateTypeMaster(TypeMasterRequest oTypeMasterRequest)
        {
            // Starts as Failed so that a rejected login reports Failed as the process status, and
            // an empty typeMasters list leaves this local at Failed because the loop never assigns
            // it.
            CEnumerator.ReturnCode iProcessResult = CEnumerator.ReturnCode.Failed;
            // A fresh baton per call means messages from a previous request on this instance are
            // not carried over, and every helper below must be created after this line to bind to
            // the new baton.
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Qualified with PelvaNix because, inside namespace PelvaNix.GateWay, a bare CMaster
            // would resolve to this gateway class instead of the business-layer worker.
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> strMessageData = null;
            bool logToken = false;
            int i = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API);
                oProcessResponse.Token = oTypeMasterRequest.Token;
                // ManageLogin runs with the SYSTEM module and no sub-module, so the same access
                // check guards each entry point in this file; only a result of Failed stops the
                // call.
                if (oAccessControl.ManageLogin(oProcessResponse.Token, ref logToken, true, CEnumerator.Modules.SYSTEM, CEnumerator.SubModules.NONE) == CEnumerator.ReturnCode.Failed)
                {
                    // ManageLogin sets logToken through its ref argument; when it comes back true
                    // the token is blanked in the response so the caller does not get it back.
                    if (logToken)
                        oProcessResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (Int32)iProcessResult;
                    // Returning from inside try still runs the finally block, so diagnostics,
                    // scheduled-process handling and ExitHandler happen and ProcessDetails is
                    // filled even for a rejected login.
                    return oProcessResponse;
                }

                CTools oTools = new CTools(ref moBaton);
                // The items are processed one at a time and in order; if typeMasters is null,
                // reading Count throws and the catch block turns it into a Failure status with the
                // exception text.
                for(i = 0; i < oTypeMasterRequest.typeMasters.Count; i++)
                {
                    // PROCESS_ID is cast to int and stored on the baton before the call, so any
                    // message the worker adds during this item can be tied to that id.
                    moBaton.Messages.ProcessId = (int)oTypeMasterRequest.typeMasters[i].PROCESS_ID;
                    iProcessResult = oMaster.UpdateTypeMaster(oTypeMasterRequest.typeMasters[i]);
                    // Assigned after every item, so the last value written once the loop ends
                    // comes from the last item; an exception part way through stops the remaining
                    // items.
                    moBaton.Messages.ProcessStatus = (Int32)iProcessResult;
                }                
            }
            catch (Exception oException)
            {
                strMessageData = new List<string>();
                strMessageData.Add(oException.Message);
                // Builds message 1 of the MASTER module with the exception text as its only data
                // value and adds it to the baton, where ExitHandler can pick it up into the
                // response.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, strMessageData), string.Empty, -1, -1, string.Empty, 1);
                // Uses the Failure member, which differs from the Failed value used for a rejected
                // login, so callers can tell an exception apart from a refused token.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // Marks the end of the API call for diagnostics; it runs on every exit path,
                // including the early login return and the exception path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIReturn);
                CTools oExitHandler = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                // Called with false on every exit from these entry points, after the work or the
                // failure has been recorded on the baton.
                oUtility.ManageScheduledProcess(false);
                // The list is passed by ref, so the handler may fill it or replace it; reading it
                // into the response only after this call picks up whatever the handler left.
                oExitHandler.ExitHandler(null, ref loProcessDetails);
                oProcessResponse.ProcessDetails = loProcessDetails;
                oAccessControl = null; oDiagnostics = null; oMaster = null; loProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Same flow as UpdateTypeMaster but calls PelvaNix.CMaster.RemoveTypeMaster for each entry
        /// of typeMasters, recording each item's process id and result on the baton.
        /// </summary>
        public ProcessResponse RemoveTypeMaster(TypeMasterRequest oTypeMasterRequest)
        {
            // Failed stays the reported status when the login is rejected, since the loop below
            // never runs in that case.
            CEnumerator.ReturnCode iProcessResult = CEnumerator.ReturnCode.Failed;
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> strMessageData = null;
            bool logToken = false;
            int i = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API);
                oProcessResponse.Token = oTypeMasterRequest.Token;
                // A failed login returns early with ProcessStatus set to Failed; the finally block
                // still builds ProcessDetails.
                if (oAccessControl.ManageLogin(oProcessResponse.Token, ref logToken, true, CEnumerator.Modules.SYSTEM, CEnumerator.SubModules.NONE) == CEnumerator.ReturnCode.Failed)
                {
                    if (logToken)
                        oProcessResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (Int32)iProcessResult;
                    return oProcessResponse;
                }

                CTools oTools = new CTools(ref moBaton);
                // Items are removed in list order; an exception on one item skips all items after
                // it, and the ones already handled are not rolled back here.
                for (i = 0; i < oTypeMasterRequest.typeMasters.Count; i++)
                {
                    moBaton.Messages.ProcessId = (int)oTypeMasterRequest.typeMasters[i].PROCESS_ID;
                    iProcessResult = oMaster.RemoveTypeMaster(oTypeMasterRequest.typeMasters[i]);
                    moBaton.Messages.ProcessStatus = (Int32)iProcessResult;
                }
            }
            catch (Exception oException)
            {
                strMessageData = new List<string>();
                strMessageData.Add(oException.Message);
                // Unlike the other entry points here, this error message is taken from the
                // TYPEMASTER module rather than MASTER, with the exception text as data.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TYPEMASTER, 1, strMessageData), string.Empty, -1, -1, string.Empty, 1);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIReturn);
                CTools oExitHandler = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                // ExitHandler turns the baton's state into the process details returned to the
                // caller.
                oExitHandler.ExitHandler(null, ref loProcessDetails);
                oProcessResponse.ProcessDetails = loProcessDetails;
                oAccessControl = null; oDiagnostics = null; oMaster = null; loProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Read entry point: after login, asks PelvaNix.CMaster for the type master list with the
        /// request unchanged and returns only its DataList along with the token and process
        /// details.
        /// </summary>
        public DataResponse GetTypeMasterList(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            // Left null until the login succeeds, so no worker is created for rejected calls.
            PelvaNix.CMaster oMaster = null;
            List<string> strMessageData = null;
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            bool logToken = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API);
                oDataResponse.Token = oDataRequest.Token;
                if (oAccessControl.ManageLogin(oDataResponse.Token, ref logToken, true, CEnumerator.Modules.SYSTEM, CEnumerator.SubModules.NONE) == CEnumerator.ReturnCode.Failed)
                {
                    if (logToken)
                        oDataResponse.Token = string.Empty;
                    // No ProcessStatus is set on this early return, unlike the write entry points,
                    // so the status left on the fresh baton is whatever CBaton starts with.
                    return oDataResponse;
                }
                oMaster = new PelvaNix.CMaster(ref moBaton);
                // Read calls carry no per-item id, so the fixed process id 1 is used to tag
                // messages for this single operation.
                moBaton.Messages.ProcessId = 1;
                // Only DataList is copied from the worker's response; any other field the worker
                // fills on its own response is dropped here.
                oDataResponse.DataList = oMaster.GetTypeMasterList(oDataRequest).DataList;
                // Status 1 is set only when the worker call returns without throwing; an exception
                // skips this line.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                strMessageData = new List<string>();
                strMessageData.Add(oException.Message);
                // The catch adds the error message but sets no ProcessStatus, so a failed read is
                // signalled through the message and process details only.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, strMessageData), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                // Runs on every path, including the early login return, so the response always
                // carries process details.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIReturn);
                CTools oExitHandler = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                // ExitHandler may replace the list through ref, which is why the response takes
                // the list only after this call.
                oExitHandler.ExitHandler(null, ref loProcessDetails);
                oDataResponse.ProcessDetails = loProcessDetails;
                oAccessControl = null;
                oDiagnostics = null;
                loProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Same flow as GetTypeMasterList but calls PelvaNix.CMaster.GetTypeMasterDetails, passing
        /// the DataRequest unchanged and returning only the DataList.
        /// </summary>
        public DataResponse GetTypeMasterDetails(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oMaster = null;
            List<string> strMessageData = null;
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            bool logToken = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API);
                oDataResponse.Token = oDataRequest.Token;
                if (oAccessControl.ManageLogin(oDataResponse.Token, ref logToken, true, CEnumerator.Modules.SYSTEM, CEnumerator.SubModules.NONE) == CEnumerator.ReturnCode.Failed)
                {
                    if (logToken)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }
                // Created only after the login check passes and bound to this call's baton.
                oMaster = new PelvaNix.CMaster(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                oDataResponse.DataList = oMaster.GetTypeMasterDetails(oDataRequest).DataList;
                // Reached only if GetTypeMasterDetails returned without throwing.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                strMessageData = new List<string>();
                strMessageData.Add(oException.Message);
                // Error reporting mirrors the list call: message 1 of MASTER with the exception
                // text, and no status change.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, strMessageData), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIReturn);
                CTools oExitHandler = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oExitHandler.ExitHandler(null, ref loProcessDetails);
                oDataResponse.ProcessDetails = loProcessDetails;
                oAccessControl = null;
                oDiagnostics = null;
                loProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Lists numbering template masters; unlike the type master reads, the work goes to
        /// CNumberGenerator instead of PelvaNix.CMaster, with the same login, tagging and exit
        /// steps.
        /// </summary>
        public DataResponse GetNumberingTemplateMasterList(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            CNumberGenerator oNumberGenerator = null;
            List<string> strMessageData = null;
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            bool logToken = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API);
                oDataResponse.Token = oDataRequest.Token;
                if (oAccessControl.ManageLogin(oDataResponse.Token, ref logToken, true, CEnumerator.Modules.SYSTEM, CEnumerator.SubModules.NONE) == CEnumerator.ReturnCode.Failed)
                {
                    if (logToken)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }
                // The number generator is bound to this call's baton, so its messages share the
                // process id set below.
                oNumberGenerator = new CNumberGenerator(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Only DataList is kept from the generator's response.
                oDataResponse.DataList = oNumberGenerator.GetNumberingTemplateMasterList(oDataRequest).DataList;
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                strMessageData = new List<string>();
                strMessageData.Add(oException.Message);
                // Errors here are still reported under the MASTER module even though the worker is
                // CNumberGenerator.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, strMessageData), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIReturn);
                CTools oExitHandler = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oExitHandler.ExitHandler(null, ref loProcessDetails);
                oDataResponse.ProcessDetails = loProcessDetails;
                oAccessControl = null;
                oDiagnostics = null;
                loProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Returns the details of numbering template masters via
        /// CNumberGenerator.GetNumberingTemplateMasterDetails, with the same login gate, fixed
        /// process id 1 and exit handling as the list call.
        /// </summary>
        public DataResponse GetNumberingTemplateMasterDetails(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            CNumberGenerator oNumberGenerator = null;
            List<string> strMessageData = null;
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            bool logToken = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API);
                oDataResponse.Token = oDataRequest.Token;
                if (oAccessControl.ManageLogin(oDataResponse.Token, ref logToken, true, CEnumerator.Modules.SYSTEM, CEnumerator.SubModules.NONE) == CEnumerator.ReturnCode.Failed)
                {
                    if (logToken)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }
                oNumberGenerator = new CNumberGenerator(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // The DataRequest is handed on unchanged; its filtering is left to the generator.
                oDataResponse.DataList = oNumberGenerator.GetNumberingTemplateMasterDetails(oDataRequest).DataList;
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                strMessageData = new List<string>();
                strMessageData.Add(oException.Message);
                // The catch records the exception message and leaves ProcessStatus as it was.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, strMessageData), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIReturn);
                CTools oExitHandler = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oExitHandler.ExitHandler(null, ref loProcessDetails);
                oDataResponse.ProcessDetails = loProcessDetails;
                oAccessControl = null;
                oDiagnostics = null;
                loProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Takes its own request type rather than DataRequest, reads the token from it, and asks
        /// PelvaNix.CMaster for the fields a numbering template can map, returning only the
        /// resulting DataList.
        /// </summary>
        public DataResponse GetNumberingTemplateFieldsToMap(GetNumberingTemplateFieldsToMap oGetNumberingTemplateFieldsToMap)
        {
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oMaster = null;
            List<string> strMessageData = null;
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            bool logToken = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API);
                // The token comes from the request object, so a null request throws here and is
                // handled by the catch below.
                oDataResponse.Token = oGetNumberingTemplateFieldsToMap.Token;
                if (oAccessControl.ManageLogin(oDataResponse.Token, ref logToken, true, CEnumerator.Modules.SYSTEM, CEnumerator.SubModules.NONE) == CEnumerator.ReturnCode.Failed)
                {
                    if (logToken)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }

                oMaster = new PelvaNix.CMaster(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // The whole request object is passed to the worker, not just its token.
                oDataResponse.DataList = oMaster.GetNumberingTemplateFieldsToMap(oGetNumberingTemplateFieldsToMap).DataList;
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                strMessageData = new List<string>();
                strMessageData.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, strMessageData), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIReturn);
                CTools oExitHandler = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oExitHandler.ExitHandler(null, ref loProcessDetails);
                oDataResponse.ProcessDetails = loProcessDetails;
                // Clears the local references after the details have been copied into the
                // response.
                oAccessControl = null; oDiagnostics = null; loProcessDetails = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Creates distribution lists by calling PelvaNix.CMaster.CreateDistributionList once per
        /// entry of distributonList, in list order, after the login check.
        /// </summary>
        public ProcessResponse CreateDistributionList(DistributonListRequest oDistributionListRequest)
        {
            // Stays Failed for a rejected login and for an empty distributonList, since only the
            // loop assigns it.
            CEnumerator.ReturnCode iProcessResult = CEnumerator.ReturnCode.Failed;
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> strMessageData = null;
            bool logToken = false;
            int i = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API);
                oProcessResponse.Token = oDistributionListRequest.Token;
                if (oAccessControl.ManageLogin(oProcessResponse.Token, ref logToken, true, CEnumerator.Modules.SYSTEM, CEnumerator.SubModules.NONE) == CEnumerator.ReturnCode.Failed)
                {
                    if (logToken)
                        oProcessResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (Int32)iProcessResult;
                    return oProcessResponse;
                }

                CTools oTools = new CTools(ref moBaton);
                // Each entry is created separately; if one throws, later entries are skipped and
                // earlier ones are not undone here.
                for (i = 0; i < oDistributionListRequest.distributonList.Count; i++)
                {
                    // The entry's PROCESS_ID is cast to int and set on the baton so messages from
                    // this create can be tied to it.
                    moBaton.Messages.ProcessId = (int)oDistributionListRequest.distributonList[i].PROCESS_ID;
                    iProcessResult = oMaster.CreateDistributionList(oDistributionListRequest.distributonList[i]);
                    // Overwritten after each entry, so the last status written once the loop ends
                    // is that of the last entry.
                    moBaton.Messages.ProcessStatus = (Int32)iProcessResult;
                }
            }
            catch (Exception oException)
            {
                strMessageData = new List<string>();
                strMessageData.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, strMessageData), string.Empty, -1, -1, string.Empty, 1);
                // Marks the call as Failure after recording the exception text as message 1 of
                // MASTER.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIReturn);
                CTools oExitHandler = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                // Runs after the scheduled-process step, turning the baton's messages into the
                // details returned with the response.
                oExitHandler.ExitHandler(null, ref loProcessDetails);
                oProcessResponse.ProcessDetails = loProcessDetails;
                oAccessControl = null; oDiagnostics = null; oMaster = null; loProcessDetails = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Updates distribution lists entry by entry through
        /// PelvaNix.CMaster.UpdateDistributionList, with the same login gate, per-item tagging and
        /// exit handling as CreateDistributionList.
        /// </summary>
        public ProcessResponse UpdateDistributionList(DistributonListRequest oDistributionListRequest)
        {
            CEnumerator.ReturnCode iProcessResult = CEnumerator.ReturnCode.Failed;
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> strMessageData = null;
            bool logToken = false;
            int i = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.API);
                oProcessResponse.Token = oDistributionListRequest.Token;
                // Login is checked before any entry is touched, so a refused token updates nothing
                // and reports Failed.
                if (oAccessControl.ManageLogin(oProcessResponse.Token, ref logToken, true, CEnumerator.Modules.SYSTEM, CEnumerator.SubModules.NONE) == CEnumerator.ReturnCode.Failed)
                {
                    if (logToken)
                        oProcessResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (Int32)iProcessResult;
                    return oProcessResponse;
                }

                CTools oTools = new CTools(ref moBaton);
                // A null distributonList throws on Count and is reported through the catch block
                // as Failure.
                for (i = 0; i < oDistributionListRequest.distributonList.Count; i++)
                {
                    moBaton.Messages.ProcessId = (int)oDistributionListRequest.distributonList[i].PROCESS_ID;
                    iProcessResult = oMaster.UpdateDistributionList(oDistributionListRequest.distributonList[i]);
                    // Each result replaces the previous status, so the last assignment comes from
                    // the last entry handled.
                    moBaton.Messages.ProcessStatus = (Int32)iProcessResult;
                }
            }
            catch (Exception oException)
            {
                strMessageData = new List<string>();
                strMessageData.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, strMessageData), string.Empty, -1, -1, string.Empty, 1);
                // Failure here marks an exception, distinct from the Failed status used for a
                // rejected login.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.APIReturn);
                CTools oExitHandler = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                // The details list goes in by ref, so the response must read it after this call
                // returns.
                oExitHandler.ExitHandler(null, ref loProcessDetails);
                oProcessResponse.ProcessDetails = loProcessDetails;
                oAccessControl = null; oDiagnostics = null; oMaster = null; loProcessDetails = null;
            }
            return oProcessResponse;
        }
    //End of class - CMaster
    }
//End of namespace - PelvaNix.GateWay
}
