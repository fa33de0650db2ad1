/*
 * Exposes six gateway operations over custom class, characteristic and object links, and each one
 * runs the same envelope. It starts a fresh baton, runs a BEGIN diagnosis and checks the request
 * token with access control. It then hands the real work to PelvaNix.CCustomProperties, and in
 * finally runs the END diagnosis, the scheduled-process call and the exit handler that fills
 * ProcessDetails. The three Get methods copy the DataList from one delegated call, while the three
 * Manage methods loop over a request list and write each item's process id and status to the
 * baton's messages. Every collaborator built during a call is handed the same baton held in
 * moBaton.
 */
using System;
using System.Collections.Generic;

using Wrench_DataContract.Utilities;
using Wrench_DataContract.CustomProperties;

using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix.GateWay
{
    public class CCustomProperties
    {
        /// <summary>
        /// Baton for the call in progress; each public operation below assigns a new CBaton here
        /// before building anything else.
        /// </summary>
        CBaton moBaton;

        #region Constructor
        public CCustomProperties() { }

        /// <summary>
        /// Keeps the caller's baton, but every operation in this class replaces moBaton on entry,
        /// so a baton supplied here does not reach those calls.
        /// </summary>
        public CCustomProperties(ref CBaton roBaton)
        {
            moBaton = roBaton;

        }
        #endregion

        #region GetCustomClassCharLinkList
        /// <summary>
        /// Returns only the token and the delegated DataList plus the ProcessDetails gathered on
        /// exit; failures surface as baton messages inside ProcessDetails rather than as a thrown
        /// exception.
        /// </summary>
        public DataResponse GetCustomClassCharLinkList(DataRequest oDataRequest)
        {
            // Diagnostics, access control and every later helper receive this baton by ref, so it
            // must be created first.
            moBaton = new CBaton();
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            CEnumerator.ReturnCode mnProcessStatus = CEnumerator.ReturnCode.UNKNOWN_RESULT;
            // Written with its namespace because, inside PelvaNix.GateWay, the bare name
            // CCustomProperties resolves to this gateway class itself.
            PelvaNix.CCustomProperties moCustomProperties = null;
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            List<List<BaseDataType>> oDataList = new List<List<BaseDataType>>();
            _ = string.Empty;
            bool bHasLoginRights = false;
            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);

                // The token is echoed before the login check so that an early return still hands
                // it back, unless it is cleared below.
                oDataResponse.Token = oDataRequest.Token;
                // Only LOGIN_NOT_FOUND stops the call here; any other return code from ManageLogin
                // lets the request continue to the data call.
                if (moAccessControl.ManageLogin(oDataResponse.Token, ref bHasLoginRights, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL) == CEnumerator.ReturnCode.LOGIN_NOT_FOUND)
                {
                    // When ManageLogin reports rights through bHasLoginRights while still
                    // returning LOGIN_NOT_FOUND, the echoed token is blanked in the response.
                    if (bHasLoginRights) oDataResponse.Token = string.Empty;
                    // mnProcessStatus has not changed since its declaration, so the status
                    // recorded for a refused login is UNKNOWN_RESULT.
                    moBaton.Messages.ProcessStatus = (int)mnProcessStatus;
                    // Returning from inside try still runs the finally block, so the refused
                    // response also gets its END diagnosis and ProcessDetails.
                    return oDataResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                moCustomProperties = new PelvaNix.CCustomProperties(ref moBaton);
                // The single delegated call is recorded under process id 1.
                moBaton.Messages.ProcessId = 1;
                // Only DataList is taken from the delegated response; its other fields are not
                // copied into the gateway response.
                oDataResponse.DataList = moCustomProperties.GetCustomClassCharLinkList(oDataRequest).DataList;
            }
            catch (Exception ex)
            {
                // The raw exception text goes onto the baton without a status change, and the
                // response keeps whatever DataList, possibly null, it had so far.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // Closes the diagnosis opened by BEGIN; being in finally, it runs on the normal
                // path, the early return and the exception path alike.
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                // Runs before ExitHandler, so anything this call writes to the baton is on it when
                // the process details are collected.
                oUtility.ManageScheduledProcess(false);

                // Fills oProcessDetails through the ref argument; it must follow every write to
                // the baton, since later writes would not reach the response.
                oTool.ExitHandler(null, ref oProcessDetails);
                // The response takes the list reference before the local is set to null below, so
                // the nulling does not empty the response.
                oDataResponse.ProcessDetails = oProcessDetails;

                moAccessControl = null;
                moDiagnostics = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }
        #endregion

        #region GetCustomClassCharLinkDetails
        /// <summary>
        /// Same envelope as GetCustomClassCharLinkList, but the DataList comes from the delegated
        /// GetCustomClassCharLinkDetails.
        /// </summary>
        public DataResponse GetCustomClassCharLinkDetails(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            CEnumerator.ReturnCode mnProcessStatus = CEnumerator.ReturnCode.UNKNOWN_RESULT;
            PelvaNix.CCustomProperties moCustomProperties = null;
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            List<List<BaseDataType>> oDataList = new List<List<BaseDataType>>();
            _ = string.Empty;
            bool bHasLoginRights = false;
            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);

                oDataResponse.Token = oDataRequest.Token;
                if (moAccessControl.ManageLogin(oDataResponse.Token, ref bHasLoginRights, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL) == CEnumerator.ReturnCode.LOGIN_NOT_FOUND)
                {
                    if (bHasLoginRights) oDataResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)mnProcessStatus;
                    return oDataResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                moCustomProperties = new PelvaNix.CCustomProperties(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                oDataResponse.DataList = moCustomProperties.GetCustomClassCharLinkDetails(oDataRequest).DataList;
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);

                oTool.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;

                moAccessControl = null;
                moDiagnostics = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }
        #endregion

        #region GetCustomCharClassObjectLinks
        /// <summary>
        /// Same envelope as GetCustomClassCharLinkList, but the DataList comes from the delegated
        /// GetCustomCharClassObjectLinks.
        /// </summary>
        public DataResponse GetCustomCharClassObjectLinks(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            CEnumerator.ReturnCode mnProcessStatus = CEnumerator.ReturnCode.UNKNOWN_RESULT;
            PelvaNix.CCustomProperties moCustomProperties = null;
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            List<List<BaseDataType>> oDataList = new List<List<BaseDataType>>();
            _ = string.Empty;
            bool bHasLoginRights = false;
            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);

                oDataResponse.Token = oDataRequest.Token;
                if (moAccessControl.ManageLogin(oDataResponse.Token, ref bHasLoginRights, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL) == CEnumerator.ReturnCode.LOGIN_NOT_FOUND)
                {
                    if (bHasLoginRights) oDataResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)mnProcessStatus;
                    return oDataResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                moCustomProperties = new PelvaNix.CCustomProperties(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                oDataResponse.DataList = moCustomProperties.GetCustomCharClassObjectLinks(oDataRequest).DataList;
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);

                oTool.ExitHandler(null, ref oProcessDetails);
                oDataResponse.ProcessDetails = oProcessDetails;

                moAccessControl = null;
                moDiagnostics = null;
                oProcessDetails = null;
            }
            return oDataResponse;
        }
        #endregion

        #region ManageCustomCharClassLink
        /// <summary>
        /// Applies each entry of customCharClassLinkMaster in list order through one delegated
        /// instance, and reports only the token and ProcessDetails back.
        /// </summary>
        public ProcessResponse ManageCustomCharClassLink(CustomCharClassLinkMasterRequest oCustomCharClassLinkMasterRequest)
        {
            moBaton = new CBaton();
            CEnumerator.ReturnCode mnProcessStatus = CEnumerator.ReturnCode.UNKNOWN_RESULT;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            ProcessResponse oProcessResponse = new ProcessResponse();
            PelvaNix.CCustomProperties moCustomProperties = null;
            List<string> oParameters = null;
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            _ = string.Empty;
            bool bHasLoginRights = false;
            // Set to -1 until the loop starts.
            int nRequestId = -1;

            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);
                oProcessResponse.Token = oCustomCharClassLinkMasterRequest.Token;
                if (moAccessControl.ManageLogin(oProcessResponse.Token, ref bHasLoginRights, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL) == CEnumerator.ReturnCode.LOGIN_NOT_FOUND)
                {
                    if (bHasLoginRights) oProcessResponse.Token = string.Empty;
                    // Unlike the Get methods, this refusal path does not set ProcessStatus before
                    // returning; finally still runs.
                    return oProcessResponse;
                }
                // One delegated instance, built on the shared baton, handles every item in the
                // list.
                moCustomProperties = new PelvaNix.CCustomProperties(ref moBaton);
                // With an empty list the loop body never runs, so neither ProcessId nor
                // ProcessStatus is set by this method.
                for (nRequestId = 0; nRequestId < oCustomCharClassLinkMasterRequest.customCharClassLinkMaster.Count; nRequestId++)
                {
                    // Each item carries its own PROCESS_ID, which replaces the previous one on the
                    // messages object before that item's call.
                    moBaton.Messages.ProcessId = (int)oCustomCharClassLinkMasterRequest.customCharClassLinkMaster[nRequestId].PROCESS_ID;
                    mnProcessStatus = moCustomProperties.ManageCustomCharClassLink((oCustomCharClassLinkMasterRequest.customCharClassLinkMaster[nRequestId]));
                    // Overwritten on each pass, so after the loop it holds the last item's status.
                    // With three items returning Success, Failure and Success, Success is what
                    // remains.
                    moBaton.Messages.ProcessStatus = (int)mnProcessStatus;
                }
            }
            catch (Exception ex)
            {
                // A throw ends the loop at once. If the second of three items throws, the first is
                // already applied, the third is never attempted, and the status becomes Failure.
                oParameters = new List<string> { ex.Message };
                // The exception text is formatted through the message bank under the MAINTENANCE
                // module with message number 1, unlike the Get methods, which add the raw text.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAINTENANCE, 1, oParameters));
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                // Called with false on every exit path, including the refused-login return.
                oUtility.ManageScheduledProcess(false);

                oTool.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;

                moAccessControl = null;
                moDiagnostics = null;
                moCustomProperties = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }
        #endregion

        #region ManageCustomCharClassObjectLink
        /// <summary>
        /// Same per-item loop and error handling as ManageCustomCharClassLink, but it walks
        /// classObjectLinkMaster and calls the delegated ManageCustomCharClassObjectLink.
        /// </summary>
        public ProcessResponse ManageCustomCharClassObjectLink(CustomCharClassObjectLinkMasterRequest oCustomCharClassObjectLinkMasterRequest)
        {
            moBaton = new CBaton();
            CEnumerator.ReturnCode mnProcessStatus = CEnumerator.ReturnCode.UNKNOWN_RESULT;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            ProcessResponse oProcessResponse = new ProcessResponse();
            PelvaNix.CCustomProperties moCustomProperties = null;
            List<string> oParameters = null;
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            _ = string.Empty;
            bool bHasLoginRights = false;
            int nRequestId = -1;

            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);
                oProcessResponse.Token = oCustomCharClassObjectLinkMasterRequest.Token;
                if (moAccessControl.ManageLogin(oProcessResponse.Token, ref bHasLoginRights, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL) == CEnumerator.ReturnCode.LOGIN_NOT_FOUND)
                {
                    if (bHasLoginRights) oProcessResponse.Token = string.Empty;
                    return oProcessResponse;
                }
                moCustomProperties = new PelvaNix.CCustomProperties(ref moBaton);
                for (nRequestId = 0; nRequestId < oCustomCharClassObjectLinkMasterRequest.classObjectLinkMaster.Count; nRequestId++)
                {
                    moBaton.Messages.ProcessId = (int)oCustomCharClassObjectLinkMasterRequest.classObjectLinkMaster[nRequestId].PROCESS_ID;
                    // A throw here skips the remaining items; the catch below then marks the whole
                    // request Failure.
                    mnProcessStatus = moCustomProperties.ManageCustomCharClassObjectLink(oCustomCharClassObjectLinkMasterRequest.classObjectLinkMaster[nRequestId]);
                    moBaton.Messages.ProcessStatus = (int)mnProcessStatus;
                }
            }
            catch (Exception ex)
            {
                oParameters = new List<string> { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAINTENANCE, 1, oParameters));
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);

                oTool.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;

                moAccessControl = null;
                moDiagnostics = null;
                moCustomProperties = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }
        #endregion

        #region ManageObjectCustomProperty
        /// <summary>
        /// Takes the same request type as ManageCustomCharClassObjectLink and walks the same
        /// classObjectLinkMaster list, but sends each item to the delegated
        /// ManageObjectCustomProperty.
        /// </summary>
        public ProcessResponse ManageObjectCustomProperty(CustomCharClassObjectLinkMasterRequest oCustomCharClassObjectLinkMasterRequest)
        {
            moBaton = new CBaton();
            CEnumerator.ReturnCode mnProcessStatus = CEnumerator.ReturnCode.UNKNOWN_RESULT;
            CAccessControl moAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            ProcessResponse oProcessResponse = new ProcessResponse();
            PelvaNix.CCustomProperties moCustomProperties = null;
            List<string> oParameters = null;
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            _ = string.Empty;
            bool bHasLoginRights = false;
            int nRequestId = -1;

            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);
                oProcessResponse.Token = oCustomCharClassObjectLinkMasterRequest.Token;
                if (moAccessControl.ManageLogin(oProcessResponse.Token, ref bHasLoginRights, true, CEnumerator.Modules.ALL, CEnumerator.SubModules.ALL) == CEnumerator.ReturnCode.LOGIN_NOT_FOUND)
                {
                    if (bHasLoginRights) oProcessResponse.Token = string.Empty;
                    return oProcessResponse;
                }
                moCustomProperties = new PelvaNix.CCustomProperties(ref moBaton);
                for (nRequestId = 0; nRequestId < oCustomCharClassObjectLinkMasterRequest.classObjectLinkMaster.Count; nRequestId++)
                {
                    moBaton.Messages.ProcessId = (int)oCustomCharClassObjectLinkMasterRequest.classObjectLinkMaster[nRequestId].PROCESS_ID;
                    // Each item is handled on its own call; nothing in this loop checks earlier
                    // results, so a Failure status does not stop later items.
                    mnProcessStatus = moCustomProperties.ManageObjectCustomProperty(oCustomCharClassObjectLinkMasterRequest.classObjectLinkMaster[nRequestId]);
                    moBaton.Messages.ProcessStatus = (int)mnProcessStatus;
                }
            }
            catch (Exception ex)
            {
                oParameters = new List<string> { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MAINTENANCE, 1, oParameters));
                // Overrides whatever status the last completed item left on the baton.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);

                oTool.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;

                moAccessControl = null;
                moDiagnostics = null;
                moCustomProperties = null;
                oProcessDetails = null;
            }
            return oProcessResponse;
        }
        #endregion
    }
}
