/*
 * Wraps block, template, template object, revision series and type master operations for service
 * callers, each as one method. Each method swaps a new CBaton into the moBaton field and passes it
 * by ref to the access control, diagnostics, business object, utility and tools it creates, so all
 * of them record into that single baton. Read methods use a fixed ProcessId of 1 and copy the
 * business layer's DataList into a DataResponse. Manage and create methods loop over the request's
 * items, setting ProcessId from each item's PROCESS_ID and ProcessStatus from each result, and
 * return a ProcessResponse.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Master;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;

namespace PelvaNix.GateWay
{
    /// <summary>
    /// Each public method is one service call. It builds a fresh CBaton, checks the session token,
    /// hands the work to PelvaNix.CMaster, and in finally attaches the collected process
    /// details to the response.
    /// </summary>
    public partial class CMaster
    {

        #region BlockMaster
        /// <summary>
        /// Get Block Master Details
        /// </summary>
        public DataResponse GetBlockMasterDetails(DataRequest oDataRequest)
        {
            // The field is replaced rather than reused, so this call starts with its own baton,
            // and every helper built below takes it by ref, including the CTools that ExitHandler
            // runs on in finally.
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oCMaster = null;
            List<string> laErrorParam = null;
            string sLogString = String.Empty;
            bool bIsInvalidateToken = false;
            // ExitHandler fills this through ref in finally. Because it starts as an empty list,
            // the ref argument is never null when that call is made.
            List<ProcessDetail> oProcessDetails_Exit = new List<ProcessDetail>();

            try
            {
                // Paired with the End trigger in finally, which runs on each return path: a failed
                // login, the catch block, or normal completion.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The request token is copied into the response first, so a successful call hands
                // it back unchanged and only the invalidation branch below can blank it.
                oDataResponse.Token = oDataRequest.Token;
                // ManageLogin may set bIsInvalidateToken through ref. Only a FAILURE return stops
                // the call here, and the business object is not created until this check passes.
                if (oAccessControl.ManageLogin(oDataResponse.Token,ref bIsInvalidateToken , true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY,false) == CEnumerator.ReturnCode.FAILURE)
                {
                    if (bIsInvalidateToken)
                    {
                        // When the token is marked invalid, the response carries an empty token
                        // instead of the one sent in. DataList stays unset, and unlike the manage
                        // methods, this path sets no ProcessStatus.
                        oDataResponse.Token = string.Empty;
                    }
                    return oDataResponse;
                }
                // Built on the same baton by ref, so anything the business layer records joins
                // this call's messages.
                oCMaster = new PelvaNix.CMaster(ref moBaton);

                // Read calls use ProcessId 1 because there are no per-item PROCESS_ID values as in
                // the manage methods. SUCCESS is recorded only if the business call returns
                // without throwing.
                moBaton.Messages.ProcessId = 1;
                // Only DataList is taken from the business result; any other fields of the object
                // it returns are not copied into the response.
                oDataResponse.DataList = oCMaster.GetBlockMasterDetails(oDataRequest).DataList;
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                // Any exception from the business call is caught here instead of reaching the
                // caller. Its message becomes the single parameter of BIZLOGIC message 1 and is
                // stored in the baton as an Error, while DataList stays unset.
                laErrorParam = new List<string>();
                laErrorParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, laErrorParam), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                return oDataResponse;
            }
            finally
            {
                // Runs on every path, including the early return after a failed login, so
                // diagnostics are always closed with End.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCutility = new PelvaNix.CUtility(ref moBaton);
                // ManageScheduledProcess(false) runs before ExitHandler, so both steps act on the
                // same baton in that order on every exit.
                oCutility.ManageScheduledProcess(false);
                // ExitHandler takes the list by ref, so the assignment below reads the variable
                // after the call and picks up whatever list it holds then.
                oTools.ExitHandler(null, ref oProcessDetails_Exit);

                oDataResponse.ProcessDetails = oProcessDetails_Exit;

                // Setting oProcessDetails_Exit to null only drops this local reference; the
                // response still holds the list assigned on the line above.
                oDiagnostic = null;
                oAccessControl = null;
                oProcessDetails_Exit = null;
            }
            // Reached only when the try block finishes without returning; ProcessDetails has
            // already been attached in finally.
            return oDataResponse;
        }

        #endregion

        #region TemplateMaster
        /// <summary>
        /// Runs each template item through the business layer in request order, one call per item,
        /// and reports the TEMPLATE_ID, PROCESS_ID and TEMPLATE_FILE_URL of each item that
        /// succeeds.
        /// </summary>
        public ProcessResponse ManageTemplateMaster(TemplateMasterRequest oTemplateMasterRequest)
        {
            // Starts as FAILURE so a rejected login reports FAILURE. With an empty templateMaster
            // list the loop never runs and ProcessStatus is never set.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;

            moBaton = new CBaton();

            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            // Unlike the read methods, the business object is created before the token check, so
            // it is constructed even when login fails.
            PelvaNix.CMaster oCMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> oProcessDetails_Exit = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> laErrorParam = null;
            bool bIsInvalidateToken = false;
            int iSequence = 0;
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oProcessResponse.Token = oTemplateMasterRequest.Token;
                if (oAccessControl.ManageLogin(oProcessResponse.Token, ref bIsInvalidateToken, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY,false) == CEnumerator.ReturnCode.FAILURE)
                {
                    if (bIsInvalidateToken)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    // Manage methods record the initial FAILURE code as ProcessStatus when the
                    // token check fails, before returning.
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return oProcessResponse;
                }

                CTools oCTools = new CTools(ref moBaton);

                // Items are handled one at a time. If any item throws, control jumps to catch:
                // later items are skipped, but ObjectInfo entries already added for earlier items
                // are kept in the response.
                for (iSequence = 0; iSequence < oTemplateMasterRequest.templateMaster.Count; iSequence++)
                {
                    // Set before each business call, so ProcessId holds the current item's
                    // PROCESS_ID while that item is being processed.
                    this.moBaton.Messages.ProcessId = (int)oTemplateMasterRequest.templateMaster[iSequence].PROCESS_ID;
                    eReturnCode = oCMaster.ManageTemplateMaster(oTemplateMasterRequest.templateMaster[iSequence]);
                    if (eReturnCode == CEnumerator.ReturnCode.SUCCESS)
                    {
                        // ObjectInfo is created lazily, so it stays null when no item succeeds,
                        // including when the request list is empty.
                        if (oProcessResponse.ObjectInfo == null)
                        {
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // The entry's values are read from the request item after the business
                        // call returns. A conversion error here is handled like a business
                        // exception and ends the loop.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo()
                        {
                            ObjectId = Convert.ToInt32(oTemplateMasterRequest.templateMaster[iSequence].templateHeader.TEMPLATE_ID),
                            ProcessId = Convert.ToInt32(oTemplateMasterRequest.templateMaster[iSequence].PROCESS_ID),
                            Info = oTemplateMasterRequest.templateMaster[iSequence].templateHeader.TEMPLATE_FILE_URL
                        });
                    }
                    // Overwritten on each pass, so ProcessStatus ends as the last item's code. For
                    // results SUCCESS, FAILURE, SUCCESS it ends as SUCCESS even though the second
                    // item failed. A failed item adds no ObjectInfo entry and does not stop the
                    // loop.
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }
            }
            catch (Exception ex)
            {
                // Reached when an item's business call or its ObjectInfo conversion throws. The
                // error message is stored in the baton, and ProcessStatus keeps the value set by
                // the last completed item, if any.
                laErrorParam = new List<string>();
                laErrorParam.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, laErrorParam), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                return oProcessResponse;
                this.moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCutility = new PelvaNix.CUtility(ref moBaton);
                oCutility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessDetails_Exit);
                // Attached on every exit, so even a rejected login or an exception returns
                // ProcessDetails alongside whatever ObjectInfo was collected.
                oProcessResponse.ProcessDetails = oProcessDetails_Exit;
                oDiagnostic = null;
                oAccessControl = null;
                // The business object is released here as well, because this method created it
                // outside the try block.
                oCMaster = null;
                oProcessDetails_Exit = null;
            }
            return oProcessResponse;
        }

        /// <summary>
        /// Same flow as GetBlockMasterDetails: the token check, a business call under ProcessId 1,
        /// then exit handling, here delegating to GetTemplateMasterList.
        /// </summary>
        public DataResponse GetTemplateMasterList(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oCMaster = null;
            List<string> laErrorParam = null;
            string sLogString = String.Empty;
            bool bIsInvalidateToken = false;
            List<ProcessDetail> oProcessDetails_Exit = new List<ProcessDetail>();

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDataResponse.Token = oDataRequest.Token;
                if (oAccessControl.ManageLogin(oDataResponse.Token, ref bIsInvalidateToken, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.FAILURE)
                {
                    if (bIsInvalidateToken)
                    {
                        oDataResponse.Token = string.Empty;
                    }
                    return oDataResponse;
                }
                oCMaster = new PelvaNix.CMaster(ref moBaton);

                moBaton.Messages.ProcessId = 1;
                // The template list comes back as the business result's DataList. If the call
                // throws, DataList stays unset and the error is carried only in the baton.
                oDataResponse.DataList = oCMaster.GetTemplateMasterList(oDataRequest).DataList;
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                laErrorParam = new List<string>();
                laErrorParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, laErrorParam), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                return oDataResponse;
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCutility = new PelvaNix.CUtility(ref moBaton);
                // Runs even when the token check failed and no business object was created,
                // because it builds its own CUtility on the baton.
                oCutility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessDetails_Exit);

                oDataResponse.ProcessDetails = oProcessDetails_Exit;

                oDiagnostic = null;
                oAccessControl = null;
                oProcessDetails_Exit = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Read call for template details that takes the whole DataRequest, passes it unchanged to
        /// the business layer, and returns only the resulting DataList.
        /// </summary>
        public DataResponse GetTemplateMasterDetails(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oCMaster = null;
            List<string> laErrorParam = null;
            string sLogString = String.Empty;
            bool bIsInvalidateToken = false;
            List<ProcessDetail> oProcessDetails_Exit = new List<ProcessDetail>();

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDataResponse.Token = oDataRequest.Token;
                if (oAccessControl.ManageLogin(oDataResponse.Token, ref bIsInvalidateToken, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.FAILURE)
                {
                    if (bIsInvalidateToken)
                    {
                        oDataResponse.Token = string.Empty;
                    }
                    return oDataResponse;
                }
                oCMaster = new PelvaNix.CMaster(ref moBaton);

                moBaton.Messages.ProcessId = 1;
                // Any filtering by the request's contents happens in the business layer; this
                // method only forwards oDataRequest.
                oDataResponse.DataList = oCMaster.GetTemplateMasterDetails(oDataRequest).DataList;
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                laErrorParam = new List<string>();
                laErrorParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, laErrorParam), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                return oDataResponse;
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCutility = new PelvaNix.CUtility(ref moBaton);
                oCutility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessDetails_Exit);

                oDataResponse.ProcessDetails = oProcessDetails_Exit;

                oDiagnostic = null;
                oAccessControl = null;
                oProcessDetails_Exit = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Get template object properties
        /// </summary>
        public DataResponse GetTemplateObjectProperties(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oCMaster = null;
            List<string> laErrorParam = null;
            string sLogString = String.Empty;
            bool bIsInvalidateToken = false;
            List<ProcessDetail> oProcessDetails_Exit = new List<ProcessDetail>();

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDataResponse.Token = oDataRequest.Token;
                if (oAccessControl.ManageLogin(oDataResponse.Token, ref bIsInvalidateToken, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY,false) == CEnumerator.ReturnCode.FAILURE)
                {
                    if (bIsInvalidateToken)
                    {
                        oDataResponse.Token = string.Empty;
                    }
                    return oDataResponse;
                }
                oCMaster = new PelvaNix.CMaster(ref moBaton);

                moBaton.Messages.ProcessId = 1;
                // Like the other read calls, only DataList is copied and ProcessStatus becomes
                // SUCCESS once the call returns.
                oDataResponse.DataList = oCMaster.GetTemplateObjectProperties(oDataRequest).DataList;
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                laErrorParam = new List<string>();
                laErrorParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, laErrorParam), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                return oDataResponse;
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCutility = new PelvaNix.CUtility(ref moBaton);
                oCutility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessDetails_Exit);

                oDataResponse.ProcessDetails = oProcessDetails_Exit;

                oDiagnostic = null;
                oAccessControl = null;
                oProcessDetails_Exit = null;
            }
            return oDataResponse;
        }
        #endregion

        #region RevisionSeriesListMaster
        /// <summary>
        /// Runs each revision series list item through the business layer in order. Unlike the
        /// template and type methods, it builds no ObjectInfo entries, so the response reports
        /// results only through ProcessDetails.
        /// </summary>
        public ProcessResponse ManageRevisionSeriesList(RevisionSeriesListMasterRequest oRevisionSeriesListMasterRequest)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            // As in ManageTemplateMaster, the business object is created before the token check.
            PelvaNix.CMaster oCMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> oProcessDetails_Exit = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> laErrorParam = null;
            bool bIsInvalidateToken = false;
            int iSequence = 0;
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oProcessResponse.Token = oRevisionSeriesListMasterRequest.Token;
                if (oAccessControl.ManageLogin(oProcessResponse.Token, ref bIsInvalidateToken, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.FAILURE)
                {
                    if (bIsInvalidateToken)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return oProcessResponse;
                }

                CTools oCTools = new CTools(ref moBaton);

                // An exception in any item ends the loop through catch, so later items are not
                // processed.
                for (iSequence = 0; iSequence < oRevisionSeriesListMasterRequest.revisionSeriesListMaster.Count; iSequence++)
                {
                    this.moBaton.Messages.ProcessId = (int)oRevisionSeriesListMasterRequest.revisionSeriesListMaster[iSequence].PROCESS_ID;
                    eReturnCode = oCMaster.ManageRevisionSeriesList(oRevisionSeriesListMasterRequest.revisionSeriesListMaster[iSequence]);

                    // Holds the last item's return code after the loop; a failed item in the
                    // middle does not stop processing and is not kept here once a later item
                    // overwrites it.
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }
            }
            catch (Exception ex)
            {
                // The exception text is stored as an Error message on the baton, and the response
                // is returned with only its token and ProcessDetails set.
                laErrorParam = new List<string>();
                laErrorParam.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, laErrorParam), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                return oProcessResponse;
                this.moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCutility = new PelvaNix.CUtility(ref moBaton);
                oCutility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessDetails_Exit);
                oProcessResponse.ProcessDetails = oProcessDetails_Exit;
                oDiagnostic = null;
                oAccessControl = null;
                oCMaster = null;
                oProcessDetails_Exit = null;
            }
            return oProcessResponse;
        }
        /// <summary>
        /// Takes a GetRevisionSeriesListRequest rather than a DataRequest, but otherwise follows
        /// the read-call pattern, with ProcessId fixed at 1.
        /// </summary>
        public DataResponse GetRevisonSeriesList(GetRevisionSeriesListRequest oGetRevisionSeriesListRequest)
        {
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oCMaster = null;
            List<string> laErrorParam = null;
            string sLogString = String.Empty;
            bool bIsInvalidateToken = false;
            List<ProcessDetail> oProcessDetails_Exit = new List<ProcessDetail>();

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDataResponse.Token = oGetRevisionSeriesListRequest.Token;
                if (oAccessControl.ManageLogin(oDataResponse.Token, ref bIsInvalidateToken, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.FAILURE)
                {
                    if (bIsInvalidateToken)
                    {
                        oDataResponse.Token = string.Empty;
                    }
                    return oDataResponse;
                }
                oCMaster = new PelvaNix.CMaster(ref moBaton);

                moBaton.Messages.ProcessId = 1;
                // Delegates to the business layer's GetRevisonSeriesListRequest and keeps only its
                // DataList.
                oDataResponse.DataList = oCMaster.GetRevisonSeriesListRequest(oGetRevisionSeriesListRequest).DataList;
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                laErrorParam = new List<string>();
                laErrorParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, laErrorParam), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                return oDataResponse;
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCutility = new PelvaNix.CUtility(ref moBaton);
                oCutility.ManageScheduledProcess(false);
                // Builds the exit details from this call's baton, including any error message
                // added in catch.
                oTools.ExitHandler(null, ref oProcessDetails_Exit);

                oDataResponse.ProcessDetails = oProcessDetails_Exit;

                oDiagnostic = null;
                oAccessControl = null;
                oProcessDetails_Exit = null;
            }
            return oDataResponse;
        }
        #endregion
        #region TypeMaster
        /// <summary>
        /// Creates each type master in the request in order and reports the TYPE_ID and PROCESS_ID
        /// of each one that succeeds. Unlike the template entries, its ObjectInfo entries carry no
        /// Info value.
        /// </summary>
        public ProcessResponse CreateTypeMaster(TypeMasterRequest oTypeMasterRequest)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            moBaton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            // Constructed before the token check, as in the other methods that take a list of
            // items.
            PelvaNix.CMaster oCMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> oProcessDetails_Exit = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> laErrorParam = null;
            bool bIsInvalidateToken = false;
            int iSequence = 0;
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oProcessResponse.Token = oTypeMasterRequest.Token;
                if (oAccessControl.ManageLogin(oProcessResponse.Token, ref bIsInvalidateToken, true, CEnumerator.Modules.ANY, CEnumerator.SubModules.ANY, false) == CEnumerator.ReturnCode.FAILURE)
                {
                    if (bIsInvalidateToken)
                    {
                        oProcessResponse.Token = string.Empty;
                    }
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                    return oProcessResponse;
                }

                CTools oCTools = new CTools(ref moBaton);

                // With an empty typeMasters list nothing is created, ObjectInfo stays null, and
                // ProcessStatus is never set.
                for (iSequence = 0; iSequence < oTypeMasterRequest.typeMasters.Count; iSequence++)
                {
                    this.moBaton.Messages.ProcessId = (int)oTypeMasterRequest.typeMasters[iSequence].PROCESS_ID;
                    // The return code decides both whether an ObjectInfo entry is added and what
                    // ProcessStatus holds after this pass.
                    eReturnCode = oCMaster.CreateTypeMaster(oTypeMasterRequest.typeMasters[iSequence]);
                    if (eReturnCode == CEnumerator.ReturnCode.SUCCESS)
                    {
                        if (oProcessResponse.ObjectInfo == null)
                        {
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        }
                        // TYPE_ID and PROCESS_ID are read through .Value after the business call
                        // returns. An exception from either read goes to catch and stops the loop,
                        // leaving earlier entries in place.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo()
                        {
                            ObjectId = Convert.ToInt32(oTypeMasterRequest.typeMasters[iSequence].TypeMasterHeader.TYPE_ID.Value),
                            ProcessId = Convert.ToInt32(oTypeMasterRequest.typeMasters[iSequence].PROCESS_ID.Value),
                        });
                    }
                    // The last item's code wins: for results FAILURE then SUCCESS, ProcessStatus
                    // ends as SUCCESS even though one item failed.
                    moBaton.Messages.ProcessStatus = (int)eReturnCode;
                }
            }
            catch (Exception ex)
            {
                laErrorParam = new List<string>();
                laErrorParam.Add(ex.Message);
                // The error is recorded against the baton's current ProcessId, which is the
                // PROCESS_ID of the item that was being handled when the exception occurred.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, laErrorParam), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                return oProcessResponse;
                this.moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oCutility = new PelvaNix.CUtility(ref moBaton);
                oCutility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessDetails_Exit);
                // ProcessDetails is attached before the local references below are cleared, so the
                // response keeps the list.
                oProcessResponse.ProcessDetails = oProcessDetails_Exit;
                oDiagnostic = null;
                oAccessControl = null;
                oCMaster = null;
                oProcessDetails_Exit = null;
            }
            return oProcessResponse;
        }
        #endregion
    }
}
