/*
 * Gateway entry points for defect categories, servers, origin types, checklist results and user
 * messages, each wrapping a call into PelvaNix.CMaster. Every method builds a fresh CBaton and
 * hands it by ref to the access-control, diagnostics, business and utility objects it creates, so
 * they all work on that one baton. The shared sequence is: start the perf diagnosis, check the
 * token with ManageLogin, set a ProcessId, then delegate. After that, any exception is recorded on
 * the baton, and a finally block ends the diagnosis, calls ManageScheduledProcess(false) and lets
 * ExitHandler fill the response's ProcessDetails. Write methods loop over request items and tag
 * each one with its own PROCESS_ID, while read methods copy back only the DataList.
 */
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using static Wrench_Shared.CEnumerator;
using ProcessResponse = Wrench_DataContract.Utilities.ProcessResponse;

namespace PelvaNix.GateWay
{
    public partial class CMaster
    {
        /// <summary>
        /// Removes each defect category in the request through PelvaNix.CMaster, one item at a
        /// time. The baton's ProcessStatus is overwritten on every pass, so after the loop it holds
        /// the last item's result; for example, with three items returning Success, Failure,
        /// Success, it ends as Success. An empty list skips the loop and leaves ProcessStatus
        /// untouched by this method.
        /// </summary>
        public ProcessResponse RemoveDefectCategory (DefectCategoryRequest oDefectCategoryRequest)
        {
            // Replaces the instance field with a new baton for this call; every collaborator below
            // is constructed with this same baton by ref.
            moBaton = new CBaton();
            bool done = false;
            string exp_source = string.Empty, procedure = string.Empty, pHandle = string.Empty;
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> ExitHandlers = new List<ProcessDetail>();
            // Starts as FatalError, so a rejected login reports FatalError as the baton's process
            // status.
            ReturnCode ProcessStatus = ReturnCode.FatalError;
            List<string> strParam = new List<string>();
            int i = 0;
            ProcessResponse response = new ProcessResponse();
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfStart);

                response.Token = oDefectCategoryRequest.Token;
                // ManageLogin validates the token and sets done through its ref parameter; only
                // when login fails and done is true is the token cleared in the reply.
                if (oAccessControl.ManageLogin(response.Token, ref done) == ReturnCode.Failed_Login)
                {
                    if (done) response.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)ProcessStatus;
                    return response;
                }
                CTools oTools = new CTools(ref moBaton);

                // A null defectCategories list or a null PROCESS_ID throws here, which jumps to
                // the catch, marks the whole request Failure and skips any remaining items.
                for (i = 0; i < oDefectCategoryRequest.defectCategories.Count; i++)
                {
                    moBaton.Messages.ProcessId = oDefectCategoryRequest.defectCategories[i].PROCESS_ID.Value;
                    ProcessStatus = oCMaster.RemoveDefectCategory(oDefectCategoryRequest.defectCategories[i]);
                    moBaton.Messages.ProcessStatus = (int)ProcessStatus;
                }
            }
            catch (Exception ex)
            {
                // Records the raw exception text and sets Failure, replacing whatever status the
                // last processed item left.
                moBaton.Messages.Add(ex.Message);
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                // The finally block also runs after the early return on failed login. The response
                // is a reference type, so the ProcessDetails set here are still visible to the
                // caller in that case.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfEnd);

                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                // ExitHandler takes the list by ref, and whatever it leaves there becomes the
                // response's ProcessDetails.
                oTool.ExitHandler(null, ref ExitHandlers);
                response.ProcessDetails = ExitHandlers;

                // Clearing these locals only drops references; the baton itself stays assigned to
                // the field.
                oAccessControl = null; oDiag = null; oCMaster = null; ExitHandlers = null;
            }
            return response;

        }

        /// <summary>
        /// Returns defect category details for one request. ProcessId is fixed at 1 because only a
        /// single lookup is made.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetDefectCategoryDetails(Wrench_DataContract.Utilities.DataRequest oDefectCategory)
        {
            moBaton = new CBaton();
            bool done = false;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            DataResponse DefectCategoryResponse = new DataResponse();
            PelvaNix.CMaster oPoly = new PelvaNix.CMaster(ref moBaton);

            List<string> strParam = null;
            List<ProcessDetail> ExitHandlers = new List<ProcessDetail>();
            string exp_source = string.Empty;
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfStart);

                DefectCategoryResponse.Token = oDefectCategory.Token;
                if (oAccessControl.ManageLogin(DefectCategoryResponse.Token, ref done) == ReturnCode.Failed_Login)
                {
                    if (done) DefectCategoryResponse.Token = string.Empty;
                    return DefectCategoryResponse;
                }

                moBaton.Messages.ProcessId = 1;
                // Only DataList is taken from the inner response; the token stays the one copied
                // from the request, and ProcessDetails come from the exit handler.
                DefectCategoryResponse.DataList = oPoly.GetDefectCategoryDetails(oDefectCategory).DataList;

            }
            catch (Exception ex)
            {
                // Wraps the exception text as the parameter of Master module message 1 from
                // CMsgManager, then adds it to the baton with an empty string and -1, -1
                // arguments.
                strParam = new List<string>();
                strParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Master, 1, strParam), string.Empty, -1, -1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfEnd);

                CTools oTool = new CTools(ref moBaton);

                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref ExitHandlers);
                DefectCategoryResponse.ProcessDetails = ExitHandlers;

                oDiag = null; oPoly = null; oAccessControl = null; ExitHandlers = null;
            }
            return DefectCategoryResponse;
        }
        /// <summary>
        /// Same flow as GetDefectCategoryDetails, but delegates to the list query; only the
        /// DataList is copied back.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetDefectCategoryList(Wrench_DataContract.Utilities.DataRequest oDefectCategory)
        {
            moBaton = new CBaton();
            bool done = false;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            DataResponse DefectCategoryResponse = new DataResponse();
            PelvaNix.CMaster oPoly = new PelvaNix.CMaster(ref moBaton);

            List<string> strParam = null;
            List<ProcessDetail> ExitHandlers = new List<ProcessDetail>();
            string exp_source = string.Empty;
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfStart);

                DefectCategoryResponse.Token = oDefectCategory.Token;
                if (oAccessControl.ManageLogin(DefectCategoryResponse.Token, ref done) == ReturnCode.Failed_Login)
                {
                    if (done) DefectCategoryResponse.Token = string.Empty;
                    return DefectCategoryResponse;
                }

                moBaton.Messages.ProcessId = 1;
                DefectCategoryResponse.DataList = oPoly.GetDefectCategoryList(oDefectCategory).DataList;

            }
            catch (Exception ex)
            {
                strParam = new List<string>();
                strParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Master, 1, strParam), string.Empty, -1, -1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfEnd);

                CTools oTool = new CTools(ref moBaton);

                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref ExitHandlers);
                DefectCategoryResponse.ProcessDetails = ExitHandlers;

                oDiag = null; oPoly = null; oAccessControl = null; ExitHandlers = null;
            }
            return DefectCategoryResponse;
        }

        /// <summary>
        /// Imports the whole request in one call rather than looping over items. The reply starts
        /// as a CostCodeReponse instance, and that object is returned only if login fails or an
        /// exception occurs before the inner call returns. On success it is replaced by the inner
        /// response.
        /// </summary>
        public ProcessResponse BulkImportDefectCategory(DefectCategoryRequest oDefectCategoryRequest)
        {
            moBaton = new CBaton();
            bool done = false;
            string token = string.Empty;
            string exp_source = string.Empty, procedure = string.Empty, pHandle = string.Empty;
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            PelvaNix.CMaster oCMaster = new PelvaNix.CMaster(ref moBaton);
            List<ProcessDetail> ExitHandlers = new List<ProcessDetail>();
            ReturnCode ProcessStatus = ReturnCode.FatalError;
            List<string> strParam = new List<string>();
            // The single ProcessId used for the whole import is 1.
            int i = 1;
            ProcessResponse response = new CostCodeReponse();
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfStart);

                // The token is kept in a local variable because the response object is replaced
                // later, and the token has to be written back onto the new one.
                token = oDefectCategoryRequest.Token;
                if (oAccessControl.ManageLogin(token, ref done) == ReturnCode.Failed_Login)
                {
                    // On this path response.Token was never assigned, so it is only set when done
                    // is true, and then to an empty string.
                    if (done) response.Token = string.Empty;
                    moBaton.Messages.ProcessStatus = (int)ProcessStatus;
                    return response;
                }
                CTools oTools = new CTools(ref moBaton);

                moBaton.Messages.ProcessId = i;
                // The inner response supplies the result and any fields it fills; the caller's
                // token is restored on the next line because the returned object does not carry it
                // from here.
                response = oCMaster.BulkImportDefectCategory(oDefectCategoryRequest);
                response.Token = token;

            }
            catch (Exception ex)
            {
                // Only the message is added; unlike the per-item methods, no ProcessStatus is set
                // here, so it stays at whatever the inner code last set.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfEnd);

                CTools oTool = new CTools(ref moBaton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref ExitHandlers);
                // If an exception occurred before the inner call returned, this attaches details
                // to the original CostCodeReponse instance, which has no token set.
                response.ProcessDetails = ExitHandlers;

                oAccessControl = null; oDiag = null; oCMaster = null; ExitHandlers = null;
            }
            return response;

        }

        /// <summary>
        /// Returns the server list for the request after the login check; only the inner DataList
        /// is copied into the reply.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetServerList(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            bool done = false;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            DataResponse ServerResponse = new DataResponse();
            PelvaNix.CMaster oPoly = new PelvaNix.CMaster(ref moBaton);

            List<string> strParam = null;
            List<ProcessDetail> ExitHandlers = new List<ProcessDetail>();
            string exp_source = string.Empty;
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfStart);

                ServerResponse.Token = oDataRequest.Token;
                if (oAccessControl.ManageLogin(ServerResponse.Token, ref done) == ReturnCode.Failed_Login)
                {
                    if (done) ServerResponse.Token = string.Empty;
                    return ServerResponse;
                }

                moBaton.Messages.ProcessId = 1;
                // Passes the whole DataRequest through unchanged; any filtering is up to
                // PelvaNix.CMaster.GetServerList.
                ServerResponse.DataList = oPoly.GetServerList(oDataRequest).DataList;

            }
            catch (Exception ex)
            {
                strParam = new List<string>();
                strParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Master, 1, strParam), string.Empty, -1, -1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfEnd);

                CTools oTool = new CTools(ref moBaton);

                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref ExitHandlers);
                ServerResponse.ProcessDetails = ExitHandlers;

                oDiag = null; oPoly = null; oAccessControl = null; ExitHandlers = null;
            }
            return ServerResponse;
        }

        /// <summary>
        /// Returns the origin type list using the same flow as GetServerList, including the local
        /// named ServerResponse.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetOriginTypeList(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            bool done = false;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            DataResponse ServerResponse = new DataResponse();
            PelvaNix.CMaster oPoly = new PelvaNix.CMaster(ref moBaton);

            List<string> strParam = null;
            List<ProcessDetail> ExitHandlers = new List<ProcessDetail>();
            string exp_source = string.Empty;
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfStart);

                ServerResponse.Token = oDataRequest.Token;
                if (oAccessControl.ManageLogin(ServerResponse.Token, ref done) == ReturnCode.Failed_Login)
                {
                    if (done) ServerResponse.Token = string.Empty;
                    return ServerResponse;
                }

                moBaton.Messages.ProcessId = 1;
                // Only DataList is copied; the token comes from the request and ProcessDetails
                // come from the exit handler.
                ServerResponse.DataList = oPoly.GetOriginTypeList(oDataRequest).DataList;

            }
            catch (Exception ex)
            {
                strParam = new List<string>();
                strParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Master, 1, strParam), string.Empty, -1, -1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfEnd);

                CTools oTool = new CTools(ref moBaton);

                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref ExitHandlers);
                ServerResponse.ProcessDetails = ExitHandlers;

                oDiag = null; oPoly = null; oAccessControl = null; ExitHandlers = null;
            }
            return ServerResponse;
        }

        /// <summary>
        /// Returns the checklist result master list after the login check, using ProcessId 1 and
        /// copying back only the DataList.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetChecklistResultMasterList(Wrench_DataContract.Utilities.DataRequest oGetGetChecklistResultMasterDetails)
        {
            moBaton = new CBaton();
            bool done = false;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            DataResponse ChecklistResultResponse = new DataResponse();
            PelvaNix.CMaster oPoly = new PelvaNix.CMaster(ref moBaton);

            List<string> strParam = null;
            List<ProcessDetail> ExitHandlers = new List<ProcessDetail>();
            string exp_source = string.Empty;
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfStart);

                ChecklistResultResponse.Token = oGetGetChecklistResultMasterDetails.Token;
                if (oAccessControl.ManageLogin(ChecklistResultResponse.Token, ref done) == ReturnCode.Failed_Login)
                {
                    if (done) ChecklistResultResponse.Token = string.Empty;
                    return ChecklistResultResponse;
                }

                moBaton.Messages.ProcessId = 1;
                ChecklistResultResponse.DataList = oPoly.GetChecklistResultMasterList(oGetGetChecklistResultMasterDetails).DataList;

            }
            catch (Exception ex)
            {
                strParam = new List<string>();
                strParam.Add(ex.Message);
                // Failures are reported as Master module message 1, wrapping the exception text as
                // its parameter.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Master, 1, strParam), string.Empty, -1, -1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfEnd);

                CTools oTool = new CTools(ref moBaton);

                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref ExitHandlers);
                ChecklistResultResponse.ProcessDetails = ExitHandlers;

                oDiag = null; oPoly = null; oAccessControl = null; ExitHandlers = null;
            }
            return ChecklistResultResponse;
        }

        /// <summary>
        /// Creates user messages one at a time. Unlike most methods here, it uses a local baton, so
        /// the moBaton field is neither replaced nor used by this call. The baton's ProcessStatus
        /// after the loop reflects the last item processed.
        /// </summary>
        public ProcessResponse CreateMessageToUser(Wrench_DataContract.Master.MessageToUsersRequest oMessageToUsersRequest )
        {

            // FatalError is what a rejected login reports as the process status.
            ReturnCode ProcessStatus = ReturnCode.FatalError;

            CBaton baton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref baton);
            CDiagnostics oDiag = new CDiagnostics(ref baton);

            ProcessResponse response = new ProcessResponse();
            PelvaNix.CMaster pmstr = new PelvaNix.CMaster(ref baton);
            List<ProcessDetail> pds = new List<ProcessDetail>();
            
            List<string> pHandle = new List<string>();
            int i = 0;

            bool done = false;
            string exp_source = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfStart);

                response.Token = oMessageToUsersRequest.Token;
                if (oAccessControl.ManageLogin(response.Token, ref done) == ReturnCode.Failed_Login)
                {
                    if (done) response.Token = string.Empty;
                    // Status is written to the local baton, the same one the exit handler reads in
                    // the finally block.
                    baton.Messages.ProcessStatus = (int)ProcessStatus;
                    return response;
                }

                CTools oTools = new CTools(ref baton);

                for (i = 0; i < oMessageToUsersRequest.messageToUsers.Count; i++)
                {
                    // Each item is cast to ProcessRequest to read PROCESS_ID. An item of another
                    // type throws InvalidCastException, and a null PROCESS_ID throws
                    // InvalidOperationException; either one ends the loop in the catch with
                    // Failure.
                    baton.Messages.ProcessId = ((ProcessRequest)oMessageToUsersRequest.messageToUsers[i]).PROCESS_ID.Value;
                    // The item itself, not the cast, is handed to the business layer, which
                    // returns a ReturnCode for that single message.
                    ProcessStatus = pmstr.CreateMessageToUser(oMessageToUsersRequest.messageToUsers[i]);
                    baton.Messages.ProcessStatus = (int)ProcessStatus;
                }

            }
            catch (Exception ex)
            {
                baton.Messages.Add(ex.Message);
                // An exception overrides any per-item status with Failure for the whole request.
                baton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfEnd);

                CTools oTool = new CTools(ref baton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref baton);
                oUtility.ManageScheduledProcess(false);
                // ExitHandler fills pds by ref, and pds becomes the reply's ProcessDetails,
                // including when login failed.
                oTool.ExitHandler(null, ref pds);
                response.ProcessDetails = pds;

                oAccessControl = null; oDiag = null; pmstr = null; pds = null;
            }
            return response;

        }

        /// <summary>
        /// Updates the status of each user message, using the same local-baton, per-item flow as
        /// CreateMessageToUser.
        /// </summary>
        public ProcessResponse UpdateMessageToUserStatus(Wrench_DataContract.Master.MessageToUsersRequest oMessageToUsersRequest)
        {

            ReturnCode ProcessStatus = ReturnCode.FatalError;

            CBaton baton = new CBaton();
            CAccessControl oAccessControl = new CAccessControl(ref baton);
            CDiagnostics oDiag = new CDiagnostics(ref baton);

            ProcessResponse response = new ProcessResponse();
            PelvaNix.CMaster pmstr = new PelvaNix.CMaster(ref baton);
            List<ProcessDetail> pds = new List<ProcessDetail>();

            List<string> pHandle = new List<string>();
            int i = 0;

            bool done = false;
            string exp_source = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfStart);

                response.Token = oMessageToUsersRequest.Token;
                if (oAccessControl.ManageLogin(response.Token, ref done) == ReturnCode.Failed_Login)
                {
                    if (done) response.Token = string.Empty;
                    baton.Messages.ProcessStatus = (int)ProcessStatus;
                    return response;
                }

                CTools oTools = new CTools(ref baton);

                for (i = 0; i < oMessageToUsersRequest.messageToUsers.Count; i++)
                {
                    // As in CreateMessageToUser, the cast and the nullable PROCESS_ID can throw,
                    // which sends control to the catch and stops any later items.
                    baton.Messages.ProcessId = ((ProcessRequest)oMessageToUsersRequest.messageToUsers[i]).PROCESS_ID.Value;
                    ProcessStatus = pmstr.UpdateMessageToUserStatus(oMessageToUsersRequest.messageToUsers[i]);
                    // Overwritten on each pass, so only the last item's status survives the loop.
                    baton.Messages.ProcessStatus = (int)ProcessStatus;
                }

            }
            catch (Exception ex)
            {
                baton.Messages.Add(ex.Message);
                // Marks the whole request Failure, regardless of how many items were updated
                // before the exception.
                baton.Messages.ProcessStatus = (int)ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfEnd);

                CTools oTool = new CTools(ref baton);
                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref baton);
                oUtility.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref pds);
                response.ProcessDetails = pds;

                oAccessControl = null; oDiag = null; pmstr = null; pds = null;
            }
            return response;

        }


        /// <summary>
        /// Returns user messages for the request after the login check, with ProcessId 1, copying
        /// back only the DataList.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetMessageToUser(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            moBaton = new CBaton();
            bool done = false;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            DataResponse MessageToUserResponse = new DataResponse();
            PelvaNix.CMaster oPoly = new PelvaNix.CMaster(ref moBaton);

            List<string> strParam = null;
            List<ProcessDetail> ExitHandlers = new List<ProcessDetail>();
            string exp_source = string.Empty;
            CAccessControl oAccessControl = new CAccessControl(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfStart);

                MessageToUserResponse.Token = oDataRequest.Token;
                if (oAccessControl.ManageLogin(MessageToUserResponse.Token, ref done) == ReturnCode.Failed_Login)
                {
                    if (done) MessageToUserResponse.Token = string.Empty;
                    return MessageToUserResponse;
                }

                moBaton.Messages.ProcessId = 1;
                MessageToUserResponse.DataList = oPoly.GetMessageToUser(oDataRequest).DataList;

            }
            catch (Exception ex)
            {
                strParam = new List<string>();
                strParam.Add(ex.Message);
                // Here the exception text is wrapped in Contact module message 1, not the Master
                // module message used by the other read methods in this file.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Contact, 1, strParam), string.Empty, -1, -1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PerfEnd);

                CTools oTool = new CTools(ref moBaton);

                PelvaNix.CUtility oUtility = new PelvaNix.CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref ExitHandlers);
                // The finally block runs after a failed login too, so ProcessDetails are attached
                // even when no data was fetched.
                MessageToUserResponse.ProcessDetails = ExitHandlers;

                oDiag = null; oPoly = null; oAccessControl = null; ExitHandlers = null;
            }
            return MessageToUserResponse;
        }
    }
}
