/*
 * Exposes gateway entry points that remove distribution lists, read distribution list data, and
 * create, update, remove or release workflow design masters, each by checking the caller's token
 * and then handing the work to the business-layer PelvaNix.CMaster. Every method replaces the
 * shared moBaton field with a fresh CBaton and passes it by reference to access control,
 * diagnostics, the business object and the exit tools, so all of them read and write one message
 * and status record for the call. The write methods loop over the request's items and record a
 * process id and return code per item, while the read methods copy back a DataList under a fixed
 * process id of 1. A finally block in every method closes diagnostics, calls
 * ManageScheduledProcess(false) and turns the baton into ProcessDetails on the response, whether
 * the call succeeds, fails login or throws.
 */
using System;
using System.Collections.Generic;
using System.Web.Services.Description;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix.GateWay
{
    public partial class CMaster
    {
        #region Distribution List
        /// <summary>
        /// Removes each distribution list in the request through the business layer and returns the
        /// token plus process details; no data rows come back.
        /// </summary>
        public Wrench_DataContract.Utilities.ProcessResponse RemoveDistributionList(Wrench_DataContract.Master.DistributonListRequest oDistributionListRequest)
        {
            // Starts as Failed and is overwritten by each item's result; it is not read after the
            // loop, because the per-item outcome travels through the baton instead.
            CEnumerator.ReturnCode lnReturnValue = CEnumerator.ReturnCode.Failed;
            // A new baton per call keeps messages from an earlier call on this instance out of
            // this response; it must be assigned before the helpers below, which receive it by
            // reference.
            moBaton = new CBaton();
            CAccessControl loLogin = new CAccessControl(ref moBaton);
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            // Fully qualified because inside this class an unqualified CMaster would name the
            // gateway class itself rather than the business-layer class.
            PelvaNix.CMaster loCMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> paraList = null;
            // Set by ManageLogin through its ref parameter; when it is true after a failed login,
            // the token is cleared from the response.
            var logToken = false;

            try
            {
                // START is paired with the END call in finally, which also runs on the early
                // return below.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // The request token is echoed back so the caller keeps it, unless the login check
                // decides to clear it.
                oProcessResponse.Token = oDistributionListRequest.Token;
                if (loLogin.ManageLogin(oProcessResponse.Token, ref logToken) == CEnumerator.ReturnCode.Failed)
                {
                    // An empty token tells the caller the old one is no longer usable; when
                    // logToken stays false, the original token is returned even though the call
                    // failed.
                    if (logToken == true)
                        oProcessResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    // Returning here still runs the finally block, so ProcessDetails is built from
                    // the Failed status set on the line above before the caller receives the
                    // response.
                    return oProcessResponse;
                }

                CTools loTools = new CTools(ref moBaton);

                // An empty list skips the loop, so nothing is removed and this method never sets
                // ProcessStatus on the success path.
                for (int i = 0; i < oDistributionListRequest.distributonList.Count; i++)
                {
                    // ProcessId is set before the business call so any message that call adds is
                    // tied to this item's PROCESS_ID.
                    moBaton.Messages.ProcessId = (int)oDistributionListRequest.distributonList[i].PROCESS_ID;

                    lnReturnValue = loCMaster.RemoveDistributionList(oDistributionListRequest.distributonList[i]);

                    // Overwritten on every pass: with three items returning Success, Failed,
                    // Success, the baton ends on Success, so the status field on its own reflects
                    // only the last item.
                    moBaton.Messages.ProcessStatus = (int)lnReturnValue;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of message 1 in the BIZLOGIC
                // module; the loop stops at the failing item and later items are not processed.
                paraList = new List<string>();
                paraList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, paraList));
                // Failure is a separate enum member from the Failed used for a rejected login, so
                // an exception and a denied token are recorded under different codes.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // Runs on every exit path: normal completion, the early login return, and after
                // the catch.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                CTools _Tools = new CTools(ref moBaton);

                PelvaNix.CUtility loManageScheduledProcess = new PelvaNix.CUtility(ref moBaton);
                // Called with false on every exit from these gateway methods, using the same baton
                // as everything else in the call.
                loManageScheduledProcess.ManageScheduledProcess(false);

                // ExitHandler receives the detail list by reference and may replace it, so the
                // response must read loProcessDetails only after this call.
                _Tools.ExitHandler(null, ref loProcessDetails);

                // The response object was already chosen as the return value, but it is a
                // reference, so setting its property here is still visible to the caller,
                // including on the early login return.
                oProcessResponse.ProcessDetails = loProcessDetails;

                loLogin = null;
                loDiagnostics = null;
                loCMaster = null;
                // Nulling the locals does not affect the response, which keeps its own reference
                // to the detail list.
                loProcessDetails = null;
            }
            return oProcessResponse;
        }
        /// <summary>
        /// Returns distribution list details as a DataList; unlike the remove method, it passes the
        /// whole request to the business layer in one call.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetDistributionListDetails(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl loLogin = new CAccessControl(ref moBaton);
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse oDataResponse = new Wrench_DataContract.Utilities.DataResponse();
            // Created only after login succeeds, so a rejected token never reaches the business
            // layer.
            PelvaNix.CMaster loCMaster = null;
            List<string> paraList = null;
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            var logToken = false;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                oDataResponse.Token = oDataRequest.Token;
                if (loLogin.ManageLogin(oDataResponse.Token, ref logToken) == CEnumerator.ReturnCode.Failed)
                {
                    if (logToken == true)
                        oDataResponse.Token = string.Empty;
                    // No status is set on this path, unlike the write methods, which set Failed
                    // before returning.
                    return oDataResponse;
                }

                loCMaster = new PelvaNix.CMaster(ref moBaton);
                // Reads are not split per item, so the process id is fixed at 1 and the details
                // come back under that id.
                moBaton.Messages.ProcessId = 1;

                // Only DataList is copied from the business response; any other fields it carries
                // are not passed on.
                oDataResponse.DataList = loCMaster.GetDistributionListDetails(oDataRequest).DataList;
                // Reached only if the fetch did not throw.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                paraList = new List<string>();
                paraList.Add(ex.Message);
                // The catch records the message but leaves ProcessStatus unset, so an exception
                // here does not record Failure as the write methods do.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, paraList));
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                CTools _Tools = new CTools(ref moBaton);

                PelvaNix.CUtility loManageScheduledProcess = new PelvaNix.CUtility(ref moBaton);
                loManageScheduledProcess.ManageScheduledProcess(false);

                _Tools.ExitHandler(null, ref loProcessDetails);
                // Assigned after ExitHandler for the same reason as in RemoveDistributionList.
                oDataResponse.ProcessDetails = loProcessDetails;
                loDiagnostics = null;
                loLogin = null;
                loProcessDetails = null;
            }
            return oDataResponse;
        }
        /// <summary>
        /// Returns distribution list rows for the request; it follows the same login check, fixed
        /// process id and exit handling as GetDistributionListDetails and differs only in the
        /// business method it calls.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetDistributionList(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl loLogin = new CAccessControl(ref moBaton);
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse oDataResponse = new Wrench_DataContract.Utilities.DataResponse();
            PelvaNix.CMaster loCMaster = null;
            List<string> paraList = null;
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            var logToken = false;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                oDataResponse.Token = oDataRequest.Token;
                if (loLogin.ManageLogin(oDataResponse.Token, ref logToken) == CEnumerator.ReturnCode.Failed)
                {
                    if (logToken == true)
                        oDataResponse.Token = string.Empty;
                    // DataList stays unset when login fails, so callers should check the token or
                    // the details before reading it.
                    return oDataResponse;
                }

                loCMaster = new PelvaNix.CMaster(ref moBaton);
                moBaton.Messages.ProcessId = 1;

                // If the business call returns null, the member access throws and the catch
                // records the message with DataList left unset.
                oDataResponse.DataList = loCMaster.GetDistributionList(oDataRequest).DataList;

                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                paraList = new List<string>();
                paraList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, paraList));
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                CTools _Tools = new CTools(ref moBaton);

                PelvaNix.CUtility loManageScheduledProcess = new PelvaNix.CUtility(ref moBaton);
                loManageScheduledProcess.ManageScheduledProcess(false);

                _Tools.ExitHandler(null, ref loProcessDetails);
                oDataResponse.ProcessDetails = loProcessDetails;
                loDiagnostics = null;
                loLogin = null;
                loProcessDetails = null;
            }
            return oDataResponse;
        }
        /// <summary>
        /// Returns distribution lists for correspondence, built the same way as GetDistributionList
        /// but through the business layer's correspondence lookup.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetDistributionListForCorrespondance(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl loLogin = new CAccessControl(ref moBaton);
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse oDataResponse = new Wrench_DataContract.Utilities.DataResponse();
            PelvaNix.CMaster loCMaster = null;
            List<string> paraList = null;
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            var logToken = false;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                oDataResponse.Token = oDataRequest.Token;
                if (loLogin.ManageLogin(oDataResponse.Token, ref logToken) == CEnumerator.ReturnCode.Failed)
                {
                    if (logToken == true)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }

                loCMaster = new PelvaNix.CMaster(ref moBaton);
                moBaton.Messages.ProcessId = 1;

                // As in the other read methods, only DataList is taken from the business result,
                // and a null result ends in the catch block.
                oDataResponse.DataList = loCMaster.GetDistributionListForCorrespondance(oDataRequest).DataList;

                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                paraList = new List<string>();
                paraList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, paraList));
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                CTools _Tools = new CTools(ref moBaton);

                PelvaNix.CUtility loManageScheduledProcess = new PelvaNix.CUtility(ref moBaton);
                loManageScheduledProcess.ManageScheduledProcess(false);

                _Tools.ExitHandler(null, ref loProcessDetails);
                oDataResponse.ProcessDetails = loProcessDetails;
                loDiagnostics = null;
                loLogin = null;
                loProcessDetails = null;
            }
            return oDataResponse;
        }
        #endregion

        #region Workflow Design Master
        /// <summary>
        /// Creates each workflow design master in the request, one business call per item, using
        /// the same item loop and exit handling as RemoveDistributionList.
        /// </summary>
        public Wrench_DataContract.Utilities.ProcessResponse CreateWFDesignMaster(Wrench_DataContract.Master.WorkFlowDesignMasterRequest oWorkFlowDesignMasterRequest)
        {
            CEnumerator.ReturnCode lnReturnValue = CEnumerator.ReturnCode.Failed;
            moBaton = new CBaton();
            CAccessControl loLogin = new CAccessControl(ref moBaton);
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster loCMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> paraList = null;
            var logToken = false;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                oProcessResponse.Token = oWorkFlowDesignMasterRequest.Token;
                if (loLogin.ManageLogin(oProcessResponse.Token, ref logToken) == CEnumerator.ReturnCode.Failed)
                {
                    if (logToken == true)
                        oProcessResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    return oProcessResponse;
                }

                CTools loTools = new CTools(ref moBaton);

                // Items are processed in list order; an exception on one item ends the loop, so
                // earlier items have already been passed to the business layer and later ones are
                // not attempted.
                for (int i = 0; i < oWorkFlowDesignMasterRequest.wfDesignMaster.Count; i++)
                {
                    // Set per item so messages raised by the create call below belong to this
                    // item.
                    moBaton.Messages.ProcessId = (int)oWorkFlowDesignMasterRequest.wfDesignMaster[i].PROCESS_ID;

                    lnReturnValue = loCMaster.CreateWFDesignMaster(oWorkFlowDesignMasterRequest.wfDesignMaster[i]);

                    // After the loop, this holds the return code of the last item created.
                    moBaton.Messages.ProcessStatus = (int)lnReturnValue;
                }
            }
            catch (Exception ex)
            {
                paraList = new List<string>();
                paraList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, paraList));
                // Marks the call as Failure even if some items before the exception succeeded.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                CTools _Tools = new CTools(ref moBaton);

                PelvaNix.CUtility loManageScheduledProcess = new PelvaNix.CUtility(ref moBaton);
                loManageScheduledProcess.ManageScheduledProcess(false);

                _Tools.ExitHandler(null, ref loProcessDetails);

                oProcessResponse.ProcessDetails = loProcessDetails;

                loLogin = null;
                loDiagnostics = null;
                loCMaster = null;
                loProcessDetails = null;
            }
            return oProcessResponse;
        }
        /// <summary>
        /// Updates each workflow design master in the request; same structure as
        /// CreateWFDesignMaster, but it calls the business update instead.
        /// </summary>
        public Wrench_DataContract.Utilities.ProcessResponse UpdateWFDesignMaster(Wrench_DataContract.Master.WorkFlowDesignMasterRequest oWorkFlowDesignMasterRequest)
        {
            CEnumerator.ReturnCode lnReturnValue = CEnumerator.ReturnCode.Failed;
            moBaton = new CBaton();
            CAccessControl loLogin = new CAccessControl(ref moBaton);
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster loCMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> paraList = null;
            var logToken = false;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                oProcessResponse.Token = oWorkFlowDesignMasterRequest.Token;
                if (loLogin.ManageLogin(oProcessResponse.Token, ref logToken) == CEnumerator.ReturnCode.Failed)
                {
                    if (logToken == true)
                        oProcessResponse.Token = string.Empty;
                    // Failed is stored before returning so the exit handler reports the denied
                    // login in the process details.
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    return oProcessResponse;
                }

                CTools loTools = new CTools(ref moBaton);

                for (int i = 0; i < oWorkFlowDesignMasterRequest.wfDesignMaster.Count; i++)
                {
                    moBaton.Messages.ProcessId = (int)oWorkFlowDesignMasterRequest.wfDesignMaster[i].PROCESS_ID;

                    // Each item is updated independently; a Failed result does not stop the loop,
                    // only an exception does.
                    lnReturnValue = loCMaster.UpdateWFDesignMaster(oWorkFlowDesignMasterRequest.wfDesignMaster[i]);

                    moBaton.Messages.ProcessStatus = (int)lnReturnValue;
                }
            }
            catch (Exception ex)
            {
                paraList = new List<string>();
                paraList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, paraList));
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                CTools _Tools = new CTools(ref moBaton);

                PelvaNix.CUtility loManageScheduledProcess = new PelvaNix.CUtility(ref moBaton);
                loManageScheduledProcess.ManageScheduledProcess(false);

                _Tools.ExitHandler(null, ref loProcessDetails);

                oProcessResponse.ProcessDetails = loProcessDetails;

                loLogin = null;
                loDiagnostics = null;
                loCMaster = null;
                loProcessDetails = null;
            }
            return oProcessResponse;
        }
        /// <summary>
        /// Removes each workflow design master in the request, item by item, with the same login,
        /// status and exit handling as the other workflow methods.
        /// </summary>
        public Wrench_DataContract.Utilities.ProcessResponse RemoveWFDesignMaster(Wrench_DataContract.Master.WorkFlowDesignMasterRequest oWorkFlowDesignMasterRequest)
        {
            CEnumerator.ReturnCode lnReturnValue = CEnumerator.ReturnCode.Failed;
            moBaton = new CBaton();
            CAccessControl loLogin = new CAccessControl(ref moBaton);
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster loCMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> paraList = null;
            var logToken = false;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                oProcessResponse.Token = oWorkFlowDesignMasterRequest.Token;
                if (loLogin.ManageLogin(oProcessResponse.Token, ref logToken) == CEnumerator.ReturnCode.Failed)
                {
                    if (logToken == true)
                        oProcessResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    return oProcessResponse;
                }

                CTools loTools = new CTools(ref moBaton);

                for (int i = 0; i < oWorkFlowDesignMasterRequest.wfDesignMaster.Count; i++)
                {
                    moBaton.Messages.ProcessId = (int)oWorkFlowDesignMasterRequest.wfDesignMaster[i].PROCESS_ID;

                    // A non-throwing failure is recorded in the status and the loop moves on to
                    // the next item.
                    lnReturnValue = loCMaster.RemoveWFDesignMaster(oWorkFlowDesignMasterRequest.wfDesignMaster[i]);

                    moBaton.Messages.ProcessStatus = (int)lnReturnValue;
                }
            }
            catch (Exception ex)
            {
                paraList = new List<string>();
                paraList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, paraList));
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                CTools _Tools = new CTools(ref moBaton);

                PelvaNix.CUtility loManageScheduledProcess = new PelvaNix.CUtility(ref moBaton);
                loManageScheduledProcess.ManageScheduledProcess(false);

                _Tools.ExitHandler(null, ref loProcessDetails);

                oProcessResponse.ProcessDetails = loProcessDetails;

                loLogin = null;
                loDiagnostics = null;
                loCMaster = null;
                loProcessDetails = null;
            }
            return oProcessResponse;
        }
        /// <summary>
        /// Releases each workflow design master in the request; the call pattern, login handling
        /// and exit path match the other workflow methods, and only the business method differs.
        /// </summary>
        public Wrench_DataContract.Utilities.ProcessResponse ReleaseWFDesignMaster(Wrench_DataContract.Master.WorkFlowDesignMasterRequest oWorkFlowDesignMasterRequest)
        {
            CEnumerator.ReturnCode lnReturnValue = CEnumerator.ReturnCode.Failed;
            moBaton = new CBaton();
            CAccessControl loLogin = new CAccessControl(ref moBaton);
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster loCMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> loProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> paraList = null;
            var logToken = false;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                oProcessResponse.Token = oWorkFlowDesignMasterRequest.Token;
                if (loLogin.ManageLogin(oProcessResponse.Token, ref logToken) == CEnumerator.ReturnCode.Failed)
                {
                    if (logToken == true)
                        oProcessResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    return oProcessResponse;
                }

                CTools loTools = new CTools(ref moBaton);

                // The request list must not be null; if it is, reading Count throws and the catch
                // records the message with status Failure.
                for (int i = 0; i < oWorkFlowDesignMasterRequest.wfDesignMaster.Count; i++)
                {
                    moBaton.Messages.ProcessId = (int)oWorkFlowDesignMasterRequest.wfDesignMaster[i].PROCESS_ID;

                    // Release is called per item, so a request with several masters produces
                    // several business calls under different process ids.
                    lnReturnValue = loCMaster.ReleaseWFDesignMaster(oWorkFlowDesignMasterRequest.wfDesignMaster[i]);

                    moBaton.Messages.ProcessStatus = (int)lnReturnValue;
                }
            }
            catch (Exception ex)
            {
                paraList = new List<string>();
                paraList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, paraList));
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                CTools _Tools = new CTools(ref moBaton);

                PelvaNix.CUtility loManageScheduledProcess = new PelvaNix.CUtility(ref moBaton);
                // Runs after diagnostics end and before the details are collected, the same order
                // used in every method here.
                loManageScheduledProcess.ManageScheduledProcess(false);

                _Tools.ExitHandler(null, ref loProcessDetails);

                oProcessResponse.ProcessDetails = loProcessDetails;

                loLogin = null;
                loDiagnostics = null;
                loCMaster = null;
                loProcessDetails = null;
            }
            // Returned after the finally block has filled ProcessDetails.
            return oProcessResponse;
        }
        #endregion
    }
}
