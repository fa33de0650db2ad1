/*
 * Exposes request-level entry points that check the caller's token and then pass the request, or
 * each item in it, to the matching method of PelvaNix.CMaster for cost codes, cost code to order
 * type links and unguided workflow stages. Every method replaces the shared moBaton field with a
 * new baton and builds its diagnostics, access control and inner CMaster helpers over it. It then
 * calls ManageLogin before processing anything. Write methods loop over the request's item list,
 * putting each item's PROCESS_ID and the returned code on moBaton.Messages, while the bulk import
 * and the two read methods make one call under process id 1. Each method catches exceptions into
 * the baton's messages and ends in a finally block that closes diagnostics, calls
 * ManageScheduledProcess(false) and ExitHandler, and attaches the collected process details to the
 * response.
 */
using System.Collections.Generic;
using System;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Master;

namespace PelvaNix.GateWay
{
    /// <summary>
    /// Summary description for CMaster.
    /// </summary>
    public partial class CMaster
    {
        #region CostCodeMaster
        /// <summary>
        /// To Remove cost code master
        /// </summary>
        /// <param name="oCostCodeRequest"><see cref="CostCodeMasterRequest"/></param>
        /// <returns><see cref="ProcessResponse"/></returns>
        public ProcessResponse RemoveCostCode(CostCodeMasterRequest oCostCodeRequest)
        {
            // Each call replaces the moBaton field before anything else, and every helper below is
            // built with ref moBaton after this line, so all helpers of one call work on the same
            // new baton and nothing from an earlier call is carried into this one.
            moBaton = new CBaton();

            bool bTokenUpdated = false;

            string sKey = string.Empty;
            string sCriteria = string.Empty;
            string sCriteriaAlpha1 = string.Empty;

            CAccessControl oAC = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCostCodeMst = new PelvaNix.CMaster(ref moBaton);


            List<ProcessDetail> olstProcessDetail = new List<ProcessDetail>();
            // Stays Undetermined until the first item is processed, so a failed login reports
            // Undetermined as the process status.
            CEnumerator.ReturnCode rnProcess = CEnumerator.ReturnCode.Undetermined;
            List<string> olstParam = new List<string>();
            int nCount = 0;
            ProcessResponse oCostCodeRequestResponse = new ProcessResponse();

            try
            {
                // BeginProcess here pairs with EndProcess in the finally block, which runs on
                // every exit path, including the early return after a failed login.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginProcess);

                oCostCodeRequestResponse.Token = oCostCodeRequest.Token;

                // ManageLogin checks the request token and may set bTokenUpdated through ref; only
                // a Bad result stops the call, and any other code continues to the processing
                // below.
                if ((int)oAC.ManageLogin(oCostCodeRequestResponse.Token, ref bTokenUpdated) == (int)CEnumerator.ReturnCode.Bad)
                {
                    // When the login step flagged the token as updated, the echoed token is
                    // cleared so the caller does not get back the token it sent.
                    if (bTokenUpdated)
                    {
                        oCostCodeRequestResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)rnProcess;
                    // Returning inside try still runs the finally block, so even a rejected call
                    // gets its ProcessDetails from ExitHandler.
                    return oCostCodeRequestResponse;
                }

                CTools oTl = new CTools(ref moBaton);


                // Items are handled one at a time in list order. An empty list skips the loop, so
                // after a good login this method sets no ProcessStatus. An exception on any item
                // stops the loop, and items already removed are not undone here.
                for (nCount = 0; nCount < oCostCodeRequest.costCodeMasters.Count; nCount++)
                {
                    // PROCESS_ID.Value throws when the id has no value, which goes to the catch
                    // and ends the loop with Failure. The id is put on the baton before the remove
                    // call so that call runs under it.
                    moBaton.Messages.ProcessId = Convert.ToInt32(oCostCodeRequest.costCodeMasters[nCount].PROCESS_ID.Value);

                    rnProcess = oCostCodeMst.RemoveCostCode(oCostCodeRequest.costCodeMasters[nCount]);

                    // Set again on every pass, so the value last written is the last item's return
                    // code. For example, three items returning Good, Bad, Good leave Good as the
                    // final write.
                    moBaton.Messages.ProcessStatus = (int)rnProcess;
                }
            }
            catch (Exception oEx)
            {
                // The raw exception message is added as is here, while the other methods wrap it
                // through CMsgManager.GetMessage. The status becomes Failure whatever earlier
                // items returned.
                moBaton.Messages.Add(oEx.Message);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // The exit steps run in this order: end diagnostics,
                // ManageScheduledProcess(false), then ExitHandler, which can fill or replace
                // olstProcessDetail through ref.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndProcess);

                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref olstProcessDetail);

                // The response keeps a reference to the list, so setting the local to null below
                // does not empty the response's ProcessDetails.
                oCostCodeRequestResponse.ProcessDetails = olstProcessDetail;

                oAC = null;
                oDiag = null;
                oCostCodeMst = null;
                olstProcessDetail = null;
            }
            return oCostCodeRequestResponse;
        }

        /// <summary>
        /// To Bulk Import Cost Code
        /// </summary>
        /// <param name="oCostCodeRequest"><see cref="CostCodeMasterRequest"/></param>
        /// <returns><see cref="ProcessResponse"/></returns>
        public ProcessResponse BulkImportCostCode(CostCodeMasterRequest oCostCodeRequest)
        {
            moBaton = new CBaton();

            bool bTokenUpdated = false;

            string _sToken = string.Empty;
            string sKey = string.Empty;
            string sCriteria = string.Empty;
            string sCriteriaAlpha1 = string.Empty;

            CAccessControl oAC = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCostCodeMst = new PelvaNix.CMaster(ref moBaton);

            List<ProcessDetail> olstProcessDetail = new List<ProcessDetail>();
            CEnumerator.ReturnCode rnProcess = CEnumerator.ReturnCode.Undetermined;
            List<string> olstParam = new List<string>();
            int nCount = 1;
            // Created as a CostCodeReponse but typed as ProcessResponse. On success it is replaced
            // by the object returned from the inner bulk import, so this first instance only
            // reaches the caller after a failed login or an exception before the swap.
            ProcessResponse oCostCodeReponse = new CostCodeReponse();

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginProcess);

                // The token is kept in a local rather than on the response, because the response
                // object is replaced below and the token has to be put on the new one.
                _sToken = oCostCodeRequest.Token;

                if ((int)oAC.ManageLogin(_sToken, ref bTokenUpdated) == (int)CEnumerator.ReturnCode.Bad)
                {
                    // The response token was never set in this method, so on a Bad login it is
                    // written, as empty, only when bTokenUpdated is true.
                    if (bTokenUpdated)
                    {
                        oCostCodeReponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)rnProcess;
                    return oCostCodeReponse;
                }

                CTools oTl = new CTools(ref moBaton);

                // The whole request is treated as one process, so ProcessId takes the fixed value
                // 1 from nCount rather than a per-item id. The entire request, not a single item,
                // goes to the inner BulkImportCostCode.
                moBaton.Messages.ProcessId = nCount;
                oCostCodeReponse = oCostCodeMst.BulkImportCostCode(oCostCodeRequest);

                // Puts the caller's token on the replacement response returned by the inner
                // import.
                oCostCodeReponse.Token = _sToken;
            }
            catch (Exception oEx)
            {
                // Only the message is recorded. ProcessStatus is not set to Failure here, so it
                // keeps whatever value it had when the exception was thrown.
                moBaton.Messages.Add(oEx.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndProcess);

                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref olstProcessDetail);

                // Whichever object oCostCodeReponse points to at this moment gets the details: the
                // inner import's result after a success, or the first CostCodeReponse if the swap
                // never happened.
                oCostCodeReponse.ProcessDetails = olstProcessDetail;

                oAC = null;
                oDiag = null;
                oCostCodeMst = null;
                olstProcessDetail = null;
            }

            return oCostCodeReponse;
        }
        #endregion

        #region CostCodeOrdertypelink
        /// <summary>
        /// To Manage cost code order type Link
        /// </summary>
        /// <param name="oCostCodeOrderTypeLinkRequest"><see cref="CostCodeOrderTypeLinkRequest"/></param>
        /// <returns><see cref="ProcessResponse"/></returns>
        public ProcessResponse ManageCostCodeOrderTypeLink(CostCodeOrderTypeLinkRequest oCostCodeOrderTypeLinkRequest)
        {
            CEnumerator.ReturnCode rnProcess = CEnumerator.ReturnCode.Undetermined;
            moBaton = new CBaton();

            CAccessControl oAC = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCostCodeMst = new PelvaNix.CMaster(ref moBaton);

            List<ProcessDetail> olstProcessDetail = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> olstParam = null;
            bool bTokenUpdated = false;
            int nCount = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginProcess);

                oProcessResponse.Token = oCostCodeOrderTypeLinkRequest.Token;

                // Same login rule as the other write methods: only Bad stops the call, and the
                // token is blanked only when ManageLogin reports it as updated.
                if ((int)oAC.ManageLogin(oProcessResponse.Token, ref bTokenUpdated) == (int)CEnumerator.ReturnCode.Bad)
                {
                    if (bTokenUpdated)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)rnProcess;
                    return oProcessResponse;
                }

                CTools oTl = new CTools(ref moBaton);

                for (nCount = 0; nCount < oCostCodeOrderTypeLinkRequest.costCodeOrderTypeLink.Count; nCount++)
                {
                    // PROCESS_ID is converted with a direct int cast here instead of
                    // Convert.ToInt32 on .Value; an id with no value throws at this point and the
                    // loop ends through the catch.
                    moBaton.Messages.ProcessId = (int)oCostCodeOrderTypeLinkRequest.costCodeOrderTypeLink[nCount].PROCESS_ID;

                    // Links are processed one by one in list order; an exception on one item stops
                    // the loop, and links already handled stay as done.
                    rnProcess = oCostCodeMst.ManageCostCodeOrderTypeLink(oCostCodeOrderTypeLinkRequest.costCodeOrderTypeLink[nCount]);
                    moBaton.Messages.ProcessStatus = (int)rnProcess;
                }
            }
            catch (Exception oEx)
            {
                // The exception message is passed as the single parameter to message 1 of the
                // ProcMaster module, and the status is forced to Failure.
                olstParam = new List<string>();
                olstParam.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_MessageBank.CMessageBank.MODULE.ProcMaster, 1, olstParam));
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndProcess);

                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref olstProcessDetail);

                oProcessResponse.ProcessDetails = olstProcessDetail;

                oAC = null;
                oDiag = null;
                oCostCodeMst = null;
                olstProcessDetail = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// To Get Cost Code Order Type Link
        /// </summary>
        /// <param name="oDataRequest"><see cref="DataRequest"/></param>
        /// <returns><see cref="DataResponse"/></returns>
        public DataResponse GetCostCodeOrderTypeLink(DataRequest oDataRequest)
        {
            moBaton = new CBaton();

            bool bTokenUpdated = false;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oCostCodeMst = new PelvaNix.CMaster(ref moBaton);
            List<string> olstParam = null;
            List<ProcessDetail> olstProcessDetail = new List<ProcessDetail>();

            CAccessControl oAC = new CAccessControl(ref moBaton);

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginProcess);

                oDataResponse.Token = oDataRequest.Token;
                // On a Bad login this read path returns without setting ProcessStatus, unlike the
                // write methods, which set it to Undetermined.
                if ((int)oAC.ManageLogin(oDataResponse.Token, ref bTokenUpdated) == (int)CEnumerator.ReturnCode.Bad)
                {
                    if (bTokenUpdated)
                    {
                        oDataResponse.Token = string.Empty;
                    }
                    return oDataResponse;
                }

                // A read counts as one process with the fixed id 1.
                moBaton.Messages.ProcessId = 1;

                // Only DataList is taken from the inner response. Its other members are not
                // copied, and this method fills Token and ProcessDetails itself.
                oDataResponse.DataList = oCostCodeMst.GetCostCodeOrderTypeLink(oDataRequest).DataList;

                // Set to True only after DataList was assigned. If the inner call throws, this
                // line is skipped and the catch below sets no status.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.True;

            }
            catch (Exception oEx)
            {
                olstParam = new List<string>();
                olstParam.Add(oEx.Message);
                // The exception text goes in as the single parameter of ProcMaster message 1, and
                // no Failure status is set on this path.
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_MessageBank.CMessageBank.MODULE.ProcMaster, 1, olstParam));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndProcess);

                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref olstProcessDetail);

                oDataResponse.ProcessDetails = olstProcessDetail;

                oDiag = null;
                oCostCodeMst = null;
                oAC = null;
                olstProcessDetail = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// To Get Cost Code Order Type Link List
        /// </summary>
        /// <param name="oDataRequest"><see cref="DataRequest"/></param>
        /// <returns><see cref="DataResponse"/></returns>
        public DataResponse GetCostCodeOrderTypeLinkList(DataRequest oDataRequest)
        {
            moBaton = new CBaton();

            bool bTokenUpdated = false;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oCostCodeMst = new PelvaNix.CMaster(ref moBaton);
            List<string> olstParam = null;
            List<ProcessDetail> olstProcessDetail = new List<ProcessDetail>();

            CAccessControl oAC = new CAccessControl(ref moBaton);

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginProcess);

                oDataResponse.Token = oDataRequest.Token;
                if ((int)oAC.ManageLogin(oDataResponse.Token, ref bTokenUpdated) == (int)CEnumerator.ReturnCode.Bad)
                {
                    if (bTokenUpdated)
                    {
                        oDataResponse.Token = string.Empty;
                    }
                    return oDataResponse;
                }

                moBaton.Messages.ProcessId = 1;

                // Same flow as GetCostCodeOrderTypeLink, except the data comes from the inner
                // GetCostCodeOrderTypeLinkList; only DataList is copied across.
                oDataResponse.DataList = oCostCodeMst.GetCostCodeOrderTypeLinkList(oDataRequest).DataList;

                // Reached only when the inner list call returned without throwing; otherwise the
                // status is left as it was.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.True;

            }
            catch (Exception oEx)
            {
                olstParam = new List<string>();
                olstParam.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_MessageBank.CMessageBank.MODULE.ProcMaster, 1, olstParam));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndProcess);

                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref olstProcessDetail);

                oDataResponse.ProcessDetails = olstProcessDetail;

                oDiag = null;
                oCostCodeMst = null;
                oAC = null;
                olstProcessDetail = null;
            }
            return oDataResponse;
        }
        #endregion CostCodeOrdertypelink

        #region UnGuidedWorkflowStage

        public ProcessResponse CreateUnGuidedWorkflowStage(UnGuidedWorkflowStageRequest oUnGuidedWorkflowStageRequest)
        {
            moBaton = new CBaton();
            bool bTokenUpdated = false;
            string sKey = string.Empty;
            string sCriteria = string.Empty;
            string sCriteriaAlpha1 = string.Empty;
            CAccessControl oAC = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCostCodeMst = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> olstProcessDetail = new List<ProcessDetail>();
            CEnumerator.ReturnCode rnProcess = CEnumerator.ReturnCode.Undetermined;
            List<string> olstParam = new List<string>();
            int nCount = 0;
            ProcessResponse oUnGuidedWorkflowStageOut = new ProcessResponse();
            List<string> olstPObject = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginProcess);

                oUnGuidedWorkflowStageOut.Token = oUnGuidedWorkflowStageRequest.Token;
                // Here CTools is built before the login check, so it exists even when the call
                // returns early.
                CTools oTl = new CTools(ref moBaton);

                if ((int)oAC.ManageLogin(oUnGuidedWorkflowStageOut.Token, ref bTokenUpdated) == (int)CEnumerator.ReturnCode.Bad)
                {
                    if (bTokenUpdated)
                    {
                        oUnGuidedWorkflowStageOut.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)rnProcess;
                    return oUnGuidedWorkflowStageOut;
                }

                for (nCount = 0; nCount < oUnGuidedWorkflowStageRequest.unGuidedWorkflowStages.Count; nCount++)
                {
                    moBaton.Messages.ProcessId = Convert.ToInt32(oUnGuidedWorkflowStageRequest.unGuidedWorkflowStages[nCount].PROCESS_ID.Value);

                    rnProcess = oCostCodeMst.CreateUnGuidedWorkflowStage(oUnGuidedWorkflowStageRequest.unGuidedWorkflowStages[nCount]);

                    // Only a Good result records the stage in ObjectInfo; any other return code
                    // still updates ProcessStatus below but adds nothing to the response.
                    if (rnProcess == CEnumerator.ReturnCode.Good)
                    {
                        // ObjectInfo is created on the first Good item only, so if no item returns
                        // Good this method never creates it. Example: three stages where the
                        // second does not return Good give two entries, for the first and third
                        // stages.
                        if (oUnGuidedWorkflowStageOut.ObjectInfo == null)
                        {
                            oUnGuidedWorkflowStageOut.ObjectInfo=new List<ObjectInfo>();
                        }

                        // Each entry pairs the stage's STAGE_ID with its PROCESS_ID, both through
                        // Convert.ToInt32. PROCESS_ID has a value here because the .Value read
                        // above did not throw.
                        oUnGuidedWorkflowStageOut.ObjectInfo.Add(new ObjectInfo()
                        {
                            ObjectId = Convert.ToInt32(oUnGuidedWorkflowStageRequest.unGuidedWorkflowStages[nCount].STAGE_ID),
                            ProcessId = Convert.ToInt32(oUnGuidedWorkflowStageRequest.unGuidedWorkflowStages[nCount].PROCESS_ID)
                        });
                    }

                    moBaton.Messages.ProcessStatus = (int)rnProcess;
                }
            }
            catch (Exception oEx)
            {
                // The exception text is wrapped as parameter 1 of ProcMaster message 1 through
                // olstPObject, and the status is forced to Failure whatever earlier stages
                // returned.
                olstPObject = new List<string>();
                olstPObject.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_MessageBank.CMessageBank.MODULE.ProcMaster, 1, olstPObject));
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndProcess);

                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref olstProcessDetail);

                oUnGuidedWorkflowStageOut.ProcessDetails = olstProcessDetail;

                oAC = null;
                oDiag = null;
                oCostCodeMst = null;
                olstProcessDetail = null;
                olstPObject = null;
            }
            return oUnGuidedWorkflowStageOut;
        }

        public ProcessResponse UpdateUnGuidedWorkflowStage(UnGuidedWorkflowStageRequest oUnGuidedWorkflowStageRequest)
        {
            moBaton = new CBaton();

            bool bTokenUpdated = false;

            string sKey = string.Empty;
            string sCriteria = string.Empty;
            string sCriteriaAlpha1 = string.Empty;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCostCodeMst = new PelvaNix.CMaster(ref moBaton);

            List<ProcessDetail> olstProcessDetail = new List<ProcessDetail>();
            CEnumerator.ReturnCode rnProcess = CEnumerator.ReturnCode.Undetermined;
            List<string> olstParam = new List<string>();
            int nCount = 0;
            ProcessResponse UnGuidedWorkflowStageOut = new ProcessResponse();

            List<string> olstPObject = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginProcess);

                UnGuidedWorkflowStageOut.Token = oUnGuidedWorkflowStageRequest.Token;

                // oAC is declared inside try here, so it is out of scope in finally and is not
                // cleared there as in the cost code methods.
                CAccessControl oAC = new CAccessControl(ref moBaton);

                if ((int)oAC.ManageLogin(UnGuidedWorkflowStageOut.Token, ref bTokenUpdated) == (int)CEnumerator.ReturnCode.Bad)
                {
                    if (bTokenUpdated)
                    {
                        UnGuidedWorkflowStageOut.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)rnProcess;
                    return UnGuidedWorkflowStageOut;
                }

                CTools oTl = new CTools(ref moBaton);

                for (nCount = 0; nCount < oUnGuidedWorkflowStageRequest.unGuidedWorkflowStages.Count; nCount++)
                {
                    moBaton.Messages.ProcessId = Convert.ToInt32(oUnGuidedWorkflowStageRequest.unGuidedWorkflowStages[nCount].PROCESS_ID.Value);

                    // Stages are updated one by one in list order; an exception on one stage stops
                    // the loop, and updates already made are not rolled back here.
                    rnProcess = oCostCodeMst.UpdateUnGuidedWorkflowStage(oUnGuidedWorkflowStageRequest.unGuidedWorkflowStages[nCount]);

                    moBaton.Messages.ProcessStatus = (int)rnProcess;
                }
            }
            catch (Exception oEx)
            {
                olstPObject = new List<string>();
                olstPObject.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_MessageBank.CMessageBank.MODULE.ProcMaster, 1, olstPObject));
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndProcess);

                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref olstProcessDetail);
                UnGuidedWorkflowStageOut.ProcessDetails = olstProcessDetail;

                oDiag = null;
                oCostCodeMst = null;

                olstPObject = null;
                olstProcessDetail = null;
            }

            return UnGuidedWorkflowStageOut;
        }

        public ProcessResponse RemoveUnGuidedWorkflowStage(UnGuidedWorkflowStageRequest oUnGuidedWorkflowStageRequest)
        {
            moBaton = new CBaton();

            bool bTokenUpdated = false;

            string sKey = string.Empty;
            string sCriteria = string.Empty;
            string sCriteriaAlpha1 = string.Empty;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Declared null and created inside try, so an exception while building it is caught
            // and reported as Failure instead of leaving the method.
            PelvaNix.CMaster oCostCodeMst = null;

            List<ProcessDetail> olstProcessDetail = new List<ProcessDetail>();
            CEnumerator.ReturnCode rnProcess = CEnumerator.ReturnCode.Undetermined;
            List<string> olstParam = new List<string>();
            int nCount = 0;
            ProcessResponse oUnGuidedWorkflowStageOut = new ProcessResponse();

            List<string> olstPObject = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginProcess);

                oUnGuidedWorkflowStageOut.Token = oUnGuidedWorkflowStageRequest.Token;

                CAccessControl oAC = new CAccessControl(ref moBaton);

                CTools oTl = new CTools(ref moBaton);

                // Built before the login check, so the inner CMaster is created even when the
                // login is rejected.
                oCostCodeMst = new PelvaNix.CMaster(ref moBaton);

                if ((int)oAC.ManageLogin(oUnGuidedWorkflowStageOut.Token, ref bTokenUpdated) == (int)CEnumerator.ReturnCode.Bad)
                {
                    if (bTokenUpdated)
                    {
                        oUnGuidedWorkflowStageOut.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)rnProcess;
                    return oUnGuidedWorkflowStageOut;
                }

                for (nCount = 0; nCount < oUnGuidedWorkflowStageRequest.unGuidedWorkflowStages.Count; nCount++)
                {
                    moBaton.Messages.ProcessId = Convert.ToInt32(oUnGuidedWorkflowStageRequest.unGuidedWorkflowStages[nCount].PROCESS_ID.Value);

                    // The inner method called is DeleteUnGuidedWorkflowStage, even though this
                    // gateway method is named Remove.
                    rnProcess = oCostCodeMst.DeleteUnGuidedWorkflowStage(oUnGuidedWorkflowStageRequest.unGuidedWorkflowStages[nCount]);

                    moBaton.Messages.ProcessStatus = (int)rnProcess;
                }
            }
            catch (Exception oEx)
            {
                olstPObject = new List<string>();
                olstPObject.Add( oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_MessageBank.CMessageBank.MODULE.ProcMaster, 1, olstPObject));
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // This runs even if building the inner CMaster above threw, in which case
                // oCostCodeMst is still null when it is cleared below.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndProcess);

                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref olstProcessDetail);

                oUnGuidedWorkflowStageOut.ProcessDetails = olstProcessDetail;

                oDiag = null;
                oCostCodeMst = null;

                olstPObject = null;
                olstProcessDetail = null;
            }

            return oUnGuidedWorkflowStageOut;
        }
        #endregion UnGuidedWorkflowStage
    }
}
