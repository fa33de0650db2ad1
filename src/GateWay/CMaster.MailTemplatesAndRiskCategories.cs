/*
 * Exposes gateway entry points for mail templates, mail template mapping fields, risk categories
 * and timesheet approvers. Each public method assigns a new CBaton to the shared field moBaton and
 * passes it by ref to access control, diagnostics and the business-layer PelvaNix.CMaster. It
 * checks the request token with ManageLogin, then delegates to the business method of the same
 * name. Write methods loop over the request's item list and set ProcessId from each item; read
 * methods fix ProcessId at 1. In every method the finally block logs the exit diagnosis, calls
 * ManageScheduledProcess(false) and has ExitHandler fill the ProcessDetails placed on the
 * response.
 */
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using static Wrench_Shared.CEnumerator;
using ProcessResponse = Wrench_DataContract.Utilities.ProcessResponse;
using Newtonsoft.Json;
using Wrench_DataContract.Master;
using Wrench_MessageBank;

namespace PelvaNix.GateWay
{
    public partial class CMaster
    {
        #region Functions to manage Mail Template Master
        /// <summary>
        /// Runs the business-layer ManageMailTemplateMaster once for each entry in the request's
        /// mailTemplateMaster list, in list order. After each call, ProcessStatus is set to that
        /// call's code under that entry's ProcessId, so the last value written belongs to the last
        /// entry. An exception stops the loop, and later entries are not processed.
        /// </summary>
        public ProcessResponse ManageMailTemplateMaster(MailTemplateMasterRequest oMailTemplateMasterRequest)
        {
            // Starts as Failed so that a rejected login reports Failed as its ProcessStatus
            // without running any business call.
            ReturnCode oReturnCode = ReturnCode.Failed;
            // A new baton is created on every call, and every helper constructed below is given
            // this one by ref, so all of them write to the same message store for this request.
            moBaton = new CBaton();
            CAccessControl o = new CAccessControl(ref moBaton);
            CDiagnostics _oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMasterWorkBizLogic = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<string> strList = null;
            // ManageLogin sets this through ref; after a failed login, a true value makes the
            // response carry an empty token instead of the one received.
            bool mbIsThrdFree = false;
            int process = 0;
            try
            {
                // Pairs with the Exit diagnosis in finally, which runs on every path, including
                // the early return after a failed login.
                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oProcessResponse.Token = oMailTemplateMasterRequest.Token;
                // A rejected token returns before any business call, but the finally block still
                // runs first and attaches ProcessDetails to the same response object that is
                // returned.
                if (o.ManageLogin(oProcessResponse.Token, ref mbIsThrdFree) == ReturnCode.LoginFailed)
                {
                    if (mbIsThrdFree)
                        oProcessResponse.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)oReturnCode;
                    return oProcessResponse;
                }
                CTools oTools = new CTools(ref moBaton);
                // An empty list makes no business calls and sets no ProcessStatus after login. A
                // null list throws inside try and is reported by the catch block.
                for (process = 0; process < oMailTemplateMasterRequest.mailTemplateMaster.Count; process++)
                {
                    // PROCESS_ID is read with .Value, so an entry whose PROCESS_ID is null throws
                    // InvalidOperationException. That ends the loop in the catch block, and the
                    // remaining entries are skipped.
                    moBaton.Messages.ProcessId = oMailTemplateMasterRequest.mailTemplateMaster[process].PROCESS_ID.Value;
                    oReturnCode = oMasterWorkBizLogic.ManageMailTemplateMaster(oMailTemplateMasterRequest.mailTemplateMaster[process]);
                    // ProcessStatus is overwritten on each pass. With three entries returning
                    // success, failure and success, the final value written is success, under the
                    // third entry's ProcessId.
                    moBaton.Messages.ProcessStatus = (int)oReturnCode;
                }
            }
            catch (Exception excp)
            {
                strList = new List<string>();
                strList.Add(excp.Message);
                // The exception text is wrapped as a Masterworks Exception message of medium
                // severity and added as an expected-exception message. Status is then forced to
                // Failure, replacing any code from earlier entries.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masterworks, MessageCodes.Exception, strList, (int)Severity.Medium), "", -1, -1, "", 1, null, MessageType.XpectedXception);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {

                // Runs after success, after an exception and after an early return.
                // ManageScheduledProcess(false) and ExitHandler run in that order, and ExitHandler
                // fills oProcessDetails through ref before it is copied onto the response.
                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                o = null;
                _oDiag = null;
                oMasterWorkBizLogic = null;
            }

            return oProcessResponse;
        }

        #endregion

        /// <summary>
        /// Returns only the DataList from the business-layer mail template list query. ProcessId is
        /// fixed at 1 because the read is one operation, not a per-item loop. A failed login
        /// returns with no ProcessStatus set.
        /// </summary>
        public DataResponse GetMailTemplateMaster(DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl o = new CAccessControl(ref moBaton);
            CDiagnostics _oDiag = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oMasterWork = null;
            List<string> strList = null;
            List<ProcessDetail> oProcessDetailList = new List<ProcessDetail>();
            string strBackDatedclosureDate = string.Empty;

            bool mbIsThrdFree = false;
            try
            {
                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oDataResponse.Token = oDataRequest.Token;
                // On a failed login this returns the response with no DataList. The finally block
                // still adds ProcessDetails.
                if (o.ManageLogin(oDataResponse.Token, ref mbIsThrdFree) == ReturnCode.LoginFailed)
                {
                    if (mbIsThrdFree)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }
                oMasterWork = new PelvaNix.CMaster(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // Only DataList is copied from the business result. If that result is null, the
                // member access throws, and the catch block reports it.
                oDataResponse.DataList = oMasterWork.GetMailTemplateMasterList(oDataRequest).DataList;

                // Set only after DataList is assigned, so an exception in the query leaves this
                // status unset. The catch block adds a message but assigns no status.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.OperationSuccessful;
            }
            catch (Exception excp)
            {
                strList = new List<string>();
                strList.Add(excp.Message);
                // Logged under the Masterworks module, matching the write method above. The risk
                // category and timesheet readers further down log under Timesheet.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masterworks, MessageCodes.Exception, strList, (int)Severity.Medium), "", -1, -1, "", 1, null, MessageType.XpectedXception);
            }
            finally
            {
                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessDetailList);
                oDataResponse.ProcessDetails = oProcessDetailList;
                _oDiag = null;
                o = null;
            }

            return oDataResponse;
        }

        /// <summary>
        /// Follows the same login, fetch and exit sequence as GetMailTemplateMaster, but delegates
        /// to the business-layer GetMailTemplateMappingFields and returns its DataList.
        /// </summary>
        public DataResponse GetMailTemplateMappingFields( DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            CAccessControl o = new CAccessControl(ref moBaton);
            CDiagnostics _oDiag = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oMasterWork = null;
            List<string> strList = null;
            List<ProcessDetail> oProcessDetailList = new List<ProcessDetail>();
            string strBackDatedclosureDate = string.Empty;

            bool mbIsThrdFree = false;
            try
            {
                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oDataResponse.Token = oDataRequest.Token;
                if (o.ManageLogin(oDataResponse.Token, ref mbIsThrdFree) == ReturnCode.LoginFailed)
                {
                    if (mbIsThrdFree)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }
                oMasterWork = new PelvaNix.CMaster(ref moBaton);
                moBaton.Messages.ProcessId = 1;
                // ProcessId 1 is set just before this call, as in the other readers, so messages
                // from the business call fall under a single operation id.
                oDataResponse.DataList = oMasterWork.GetMailTemplateMappingFields(oDataRequest).DataList;

                // Reached only if the fetch returns normally; an exception leaves ProcessStatus
                // unset and adds only the wrapped message.
                moBaton.Messages.ProcessStatus = (int)ReturnCode.OperationSuccessful;
            }
            catch (Exception excp)
            {
                strList = new List<string>();
                strList.Add(excp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masterworks, MessageCodes.Exception, strList, (int)Severity.Medium), "", -1, -1, "", 1, null, MessageType.XpectedXception);
            }
            finally
            {
                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessDetailList);
                oDataResponse.ProcessDetails = oProcessDetailList;
                _oDiag = null;
                o = null;
            }

            return oDataResponse;
        }




        #region Magic Quadrant Risk Category Function
        /// <summary>
        /// Creates one risk category for each entry in riskCategoryMaster. Each success appends an
        /// ObjectInfo pairing the entry's RISK_CATEGORY_ID with its PROCESS_ID. For example, two
        /// entries where the first succeeds with id 7 and process 1 and the second fails give one
        /// ObjectInfo {7, 1}, and the last status written is the second entry's failure code.
        /// </summary>
        public ProcessResponse CreateRiskCategory(RiskCategoryMasterRequest oCreateRiskCatgryRequest)
        {
            moBaton = new CBaton();

            bool mbIsThrdFree = false;
            string sClientContent = string.Empty;
            string sSup_Misc1 = string.Empty;
            string sSup_Misc2 = string.Empty;
            CAccessControl o = new CAccessControl(ref moBaton);
            CDiagnostics _oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMasterWorkBizLogic = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode oReturnCode = ReturnCode.Failed;
            List<string> strList = null;
            int process = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();
            try
            {


                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oProcessResponse.Token = oCreateRiskCatgryRequest.Token;
                // Same login gate as the other write methods: a rejected token returns with Failed
                // status and no ObjectInfo.
                if (o.ManageLogin(oProcessResponse.Token, ref mbIsThrdFree) == ReturnCode.LoginFailed)
                {
                    if (mbIsThrdFree)
                    {
                        oProcessResponse.Token = string.Empty;
                    }

                    moBaton.Messages.ProcessStatus = (int)oReturnCode;
                    return oProcessResponse;

                }

                CTools oTools = new CTools(ref moBaton);

                for (process = 0; process < oCreateRiskCatgryRequest.riskCategoryMaster.Count; process++)
                {
                    // As in the mail template loop, a null PROCESS_ID throws here. Entries that
                    // already succeeded keep their ObjectInfo entries, and the catch block sets
                    // Failure.
                    moBaton.Messages.ProcessId = oCreateRiskCatgryRequest.riskCategoryMaster[process].PROCESS_ID.Value;
                    oReturnCode = oMasterWorkBizLogic.CreateRiskCategory(oCreateRiskCatgryRequest.riskCategoryMaster[process]);
                    // Only OperationSuccessful adds an ObjectInfo. Any other code is recorded only
                    // through ProcessStatus.
                    if (oReturnCode == ReturnCode.OperationSuccessful)
                    {
                        // The list is created on the first success, so ObjectInfo stays null when
                        // the request list is empty or no entry succeeds.
                        if (oProcessResponse.ObjectInfo == null)
                            oProcessResponse.ObjectInfo = new List<ObjectInfo>();
                        // RISK_CATEGORY_ID is read from the request entry after the create call
                        // has returned. If the id is null, Convert.ToInt32 gives 0 for ObjectId.
                        oProcessResponse.ObjectInfo.Add(new ObjectInfo()
                        {
                            ObjectId = Convert.ToInt32(oCreateRiskCatgryRequest.riskCategoryMaster[process].RISK_CATEGORY_ID),
                            ProcessId = Convert.ToInt32(oCreateRiskCatgryRequest.riskCategoryMaster[process].PROCESS_ID)
                        });
                    }
                    moBaton.Messages.ProcessStatus = (int)oReturnCode;
                }
            }
            catch (Exception excp)
            {
                // Unlike the mail template methods, the raw exception message is added directly,
                // without CMsgManager formatting, and the status is set to Failure.
                moBaton.Messages.Add(excp.Message);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessDetails);
                // The response keeps its reference to the filled list, so setting oProcessDetails
                // to null afterwards does not empty ProcessDetails.
                oProcessResponse.ProcessDetails = oProcessDetails;
                o = null;
                _oDiag = null;
                oMasterWorkBizLogic = null;
                oProcessDetails = null;
            }

            return oProcessResponse;
        }

        /// <summary>
        /// Updates each entry in riskCategoryMaster through the business-layer UpdateRiskCategory.
        /// Unlike CreateRiskCategory, it returns no ObjectInfo, so callers see results only through
        /// ProcessStatus and ProcessDetails.
        /// </summary>
        public ProcessResponse UpdateRiskCategory(RiskCategoryMasterRequest oUpdateRiskCategoryRequest)
        {
            moBaton = new CBaton();

            bool mbIsThrdFree = false;
            string sClientContent = string.Empty;
            string sSup_Misc1 = string.Empty;
            string sSup_Misc2 = string.Empty;
            CAccessControl o = new CAccessControl(ref moBaton);
            CDiagnostics _oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMasterWorkBizLogic = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode oReturnCode = ReturnCode.Failed;
            List<string> strList = null;
            int process = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();
            try
            {


                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oProcessResponse.Token = oUpdateRiskCategoryRequest.Token;
                // A rejected token returns with the initial Failed status. The finally block still
                // runs ExitHandler before the response leaves.
                if (o.ManageLogin(oProcessResponse.Token, ref mbIsThrdFree) == ReturnCode.LoginFailed)
                {
                    if (mbIsThrdFree)
                    {
                        oProcessResponse.Token = string.Empty;

                    }


                    moBaton.Messages.ProcessStatus = (int)oReturnCode;
                    return oProcessResponse;

                }

                CTools oTools = new CTools(ref moBaton);

                for (process = 0; process < oUpdateRiskCategoryRequest.riskCategoryMaster.Count; process++)
                {
                    moBaton.Messages.ProcessId = oUpdateRiskCategoryRequest.riskCategoryMaster[process].PROCESS_ID.Value;
                    oReturnCode = oMasterWorkBizLogic.UpdateRiskCategory(oUpdateRiskCategoryRequest.riskCategoryMaster[process]);
                    // Overwritten per entry, so after the loop the last status written belongs to
                    // the last entry processed.
                    moBaton.Messages.ProcessStatus = (int)oReturnCode;
                }
            }
            catch (Exception excp)
            {
                // The raw exception message is added, and Failure replaces whatever code the last
                // completed entry produced.
                moBaton.Messages.Add(excp.Message);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                o = null;
                _oDiag = null;
                oMasterWorkBizLogic = null;
                oProcessDetails = null;
            }

            return oProcessResponse;
        }

        /// <summary>
        /// Fetches risk category details and returns only the DataList. No ProcessStatus is set on
        /// success, on a failed login or on an exception.
        /// </summary>
        public DataResponse GetRiskCategoryDetails(DataRequest oGetRiskCategoryDetails)
        {
            moBaton = new CBaton();

            bool mbIsThrdFree = false;

            CDiagnostics _oDiag = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oMasterWork = new PelvaNix.CMaster(ref moBaton);
            List<string> strList = null;
            List<ProcessDetail> oProcessDetailList = new List<ProcessDetail>();
            string strBackDatedclosureDate = string.Empty;
            CAccessControl o = new CAccessControl(ref moBaton);
            try
            {
                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oDataResponse.Token = oGetRiskCategoryDetails.Token;
                // A failed login returns with no DataList. The token is cleared only when
                // ManageLogin sets mbIsThrdFree.
                if (o.ManageLogin(oDataResponse.Token, ref mbIsThrdFree) == ReturnCode.LoginFailed)
                {
                    if (mbIsThrdFree)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }
                moBaton.Messages.ProcessId = 1;
                // The business-layer object is created before the login check here, but it is used
                // only after the check passes.
                oDataResponse.DataList = oMasterWork.GetRiskCategoryDetails(oGetRiskCategoryDetails).DataList;

            }
            catch (Exception excp)
            {
                strList = new List<string>();
                strList.Add(excp.Message);
                // The exception is wrapped under the Timesheet module, with the Exception code and
                // medium severity.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Timesheet, MessageCodes.Exception, strList, (int)Severity.Medium), "", -1, -1, "", 1, null, MessageType.XpectedXception);
            }
            finally
            {

                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessDetailList);
                oDataResponse.ProcessDetails = oProcessDetailList;
                _oDiag = null;
                oMasterWork = null;
                o = null;
                // The response already holds the list reference, so setting this local to null
                // leaves the returned ProcessDetails unchanged.
                oProcessDetailList = null;
            }

            return oDataResponse;
        }

        /// <summary>
        /// Returns the DataList from the business-layer risk category list query, using the same
        /// login, fixed ProcessId 1 and finally sequence as GetRiskCategoryDetails.
        /// </summary>
        public DataResponse GetRiskCategoryList(DataRequest oGetRiskCategoryListRequest)
        {
            moBaton = new CBaton();

            bool mbIsThrdFree = false;

            CDiagnostics _oDiag = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oMasterWork = new PelvaNix.CMaster(ref moBaton);
            List<string> strList = null;
            List<ProcessDetail> oProcessDetailList = new List<ProcessDetail>();
            CAccessControl o = new CAccessControl(ref moBaton);

            try
            {
                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oDataResponse.Token = oGetRiskCategoryListRequest.Token;
                if (o.ManageLogin(oDataResponse.Token, ref mbIsThrdFree) == ReturnCode.LoginFailed)
                {
                    if (mbIsThrdFree)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }
                moBaton.Messages.ProcessId = 1;
                // A null result from the business call throws on the DataList access, and the
                // catch block reports it as a Timesheet exception message.
                oDataResponse.DataList = oMasterWork.GetRiskCategoryList(oGetRiskCategoryListRequest).DataList;
            }
            catch (Exception excp)
            {
                strList = new List<string>();
                strList.Add(excp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Timesheet, MessageCodes.Exception, strList, (int)Severity.Medium), "", -1, -1, "", 1, null, MessageType.XpectedXception);
            }
            finally
            {
                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessDetailList);
                oDataResponse.ProcessDetails = oProcessDetailList;
                _oDiag = null;
                oMasterWork = null;
                o = null;
                oProcessDetailList = null;
            }

            return oDataResponse;
        }

        #endregion

        #region Timesheet Approvers
        /// <summary>
        /// Runs the business-layer ManageTimeSheetApprovers once for each entry in
        /// oTimeSheetApprovers, tagging each call with that entry's PROCESS_ID. The last status
        /// written belongs to the last entry processed, and an exception stops the remaining
        /// entries.
        /// </summary>
        public ProcessResponse ManageTimeSheetApprovers(TimeSheetApproversRequest oManageTimeSheetApproversRequest)
        {
            moBaton = new CBaton();

            bool mbIsThrdFree = false;
            string sClientContent = string.Empty;
            string sSup_Misc1 = string.Empty;
            string sSup_Misc2 = string.Empty;
            CAccessControl o = new CAccessControl(ref moBaton);
            CDiagnostics _oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oMasterWorkBizLogic = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> oProcessDetails = new List<ProcessDetail>();
            ReturnCode oReturnCode = ReturnCode.Failed;
            List<string> strList = null;
            int process = 0;
            ProcessResponse oProcessResponse = new ProcessResponse();
            try
            {


                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oProcessResponse.Token = oManageTimeSheetApproversRequest.Token;
                // The same login gate as the other write methods: rejection returns Failed, and
                // the token is emptied when mbIsThrdFree is true.
                if (o.ManageLogin(oProcessResponse.Token, ref mbIsThrdFree) == ReturnCode.LoginFailed)
                {
                    if (mbIsThrdFree)
                    {
                        oProcessResponse.Token = string.Empty;
                    }

                    moBaton.Messages.ProcessStatus = (int)oReturnCode;
                    return oProcessResponse;

                }

                CTools oTools = new CTools(ref moBaton);

                for (process = 0; process < oManageTimeSheetApproversRequest.oTimeSheetApprovers.Count; process++)
                {
                    // A null PROCESS_ID throws at .Value, ending the loop through the catch block,
                    // which sets Failure.
                    moBaton.Messages.ProcessId = oManageTimeSheetApproversRequest.oTimeSheetApprovers[process].PROCESS_ID.Value;
                    oReturnCode = oMasterWorkBizLogic.ManageTimeSheetApprovers(oManageTimeSheetApproversRequest.oTimeSheetApprovers[process]);
                    moBaton.Messages.ProcessStatus = (int)oReturnCode;
                }
            }
            catch (Exception excp)
            {
                // The raw exception message is added directly, as in the risk category write
                // methods.
                moBaton.Messages.Add(excp.Message);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessDetails);
                oProcessResponse.ProcessDetails = oProcessDetails;
                o = null;
                _oDiag = null;
                oMasterWorkBizLogic = null;
                oProcessDetails = null;
            }

            return oProcessResponse;
        }

        /// <summary>
        /// Reads timesheet approvers and returns only the DataList from the business-layer query.
        /// ProcessId is fixed at 1, and no ProcessStatus is set.
        /// </summary>
        public DataResponse GetTimeSheetApprovers(DataRequest oDataRequest)
        {
            moBaton = new CBaton();

            bool mbIsThrdFree = false;

            CDiagnostics _oDiag = new CDiagnostics(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            PelvaNix.CMaster oMasterWork = new PelvaNix.CMaster(ref moBaton);
            List<string> strList = null;
            List<ProcessDetail> oProcessDetailList = new List<ProcessDetail>();
            string strBackDatedclosureDate = string.Empty;
            CAccessControl o = new CAccessControl(ref moBaton);
            try
            {
                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oDataResponse.Token = oDataRequest.Token;
                if (o.ManageLogin(oDataResponse.Token, ref mbIsThrdFree) == ReturnCode.LoginFailed)
                {
                    if (mbIsThrdFree)
                        oDataResponse.Token = string.Empty;
                    return oDataResponse;
                }
                moBaton.Messages.ProcessId = 1;
                // Runs only after a successful login; a failed login returns an empty response
                // with ProcessDetails still added by finally.
                oDataResponse.DataList = oMasterWork.GetTimeSheetApprovers(oDataRequest).DataList;
            }
            catch (Exception excp)
            {
                strList = new List<string>();
                strList.Add(excp.Message);
                // Exceptions are reported under the Timesheet module with medium severity as an
                // expected-exception message.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Timesheet, MessageCodes.Exception, strList, (int)Severity.Medium), "", -1, -1, "", 1, null, MessageType.XpectedXception);
            }
            finally
            {
                // As in every method here, the exit diagnosis, ManageScheduledProcess(false) and
                // ExitHandler run on every path, and ExitHandler's details are attached before the
                // response is returned.
                _oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                CTools oTools = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessDetailList);
                oDataResponse.ProcessDetails = oProcessDetailList;
                _oDiag = null;
                oMasterWork = null;
                o = null;
                oProcessDetailList = null;
            }

            return oDataResponse;
        }
        #endregion
    }
}
