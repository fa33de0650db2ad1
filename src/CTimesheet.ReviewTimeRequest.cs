/*
 * Reviews a batch of timesheet requests and moves each through its workflow inside one database
 * transaction. ReviewTimeRequest validates the input and reads the request rows (query 89). It
 * then reads the approver rows for their orders (query 101). After the transaction starts, each
 * request row may resume a paused workflow run, is pushed through an auto-approve stage with its
 * approvers as resources, and has its status set to Approved. After the commit, one mail per
 * distinct approver is queued on a background task. moBaton is shared by every helper for messages
 * and the current login name. ValidateDataSubmitTimeRequest separately checks that the INPUT_MAIN
 * and SUBMIT_DTL tables carry their key columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract.Mail;

using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
namespace PelvaNix
{
    public partial class CTimeSheet
    { 
        //==============================================
        // Timesheet.ReviewTimeRequest
        //============================================== 
        public CEnumerator.ReturnCode ReviewTimeRequest(DataSet oDsInput)
        {
            
            CWorkBreakdownStructure oWorkBreakdownStructure = new CWorkBreakdownStructure(ref moBaton);
            CDiagnostics oDiagnosisManager = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            // oeRC stays Failed until the try block sets it to Succeed, and finally uses it to
            // choose between commit and rollback. oeProcessRC starts as NoRows and holds the
            // result of starting the transaction. Each commit or rollback resets it to NoRows, so
            // an open transaction is closed at most once.
            CEnumerator.ReturnCode oeRC = CEnumerator.ReturnCode.Failed;
            CEnumerator.ReturnCode oeProcessRC = CEnumerator.ReturnCode.NoRows;
            DataRow orRow = null;
            Wrench_Utilities.CTools moTool = null;
            String msSQL = string.Empty;
            List<String> msErrorMessage = null;
            DataSet oDs = null;
            String msOrderIds = string.Empty;
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Failed;
            oDBManager = new CDBManager(ref moBaton); 
            CUtility moUtility = new CUtility(ref moBaton);
            String msRequestId=String.Empty;
            DataSet oDsSentToIds = null;
            int iRequestId = 0;
            bool bProceed = true;
            string msLoginName = string.Empty;
            DataRow[] rows = null;
            MailList oMailList = new MailList();
            MailRequest oNotifyApprovers = new MailRequest();
            // Base for the mail PROCESS_ID values: the approver at index i gets PROCESS_ID 1 + i.
            int iProcessId = 1;
            DataSet oDsMailDetails=null;
            // arrrequestids keeps every REQUEST_ID from REVIEW_DTL, duplicates included.
            // arrApprovers keeps each approver user id only once, in the order first seen.
            List<int> arrrequestids = new List<int>();
            List<int> arrApprovers = new List<int>();

            CWorkflow oWorkFlow = new CWorkflow(ref moBaton);
            // A value of -1 in these workflow ids means no routing row was found for the request.
            int iRunId = -1;
            int iRoutingId = -1;
            int iRoutingSubId = -1;
            DataSet oWFDs = null;

            int iPreviousStageInstanceId = -1;
            int iNewStageInstanceId = -1;
            int iStatusId = 0;
            int iNextStageId = -1;
            DataSet oWFResumeDs = null;
            
            try
            {
                oDiagnosisManager.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartFunction);
                moTool = new Wrench_Utilities.CTools(ref moBaton);
                moUtility = new CUtility(ref moBaton);
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)Wrench_Shared.CEnumerator.Messages.ErrorInput, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return CEnumerator.ReturnCode.Failed;
                }
                // When ValidateReviewTimeRequest fails, this method returns Failed without adding
                // a message of its own.
                if (ValidateReviewTimeRequest(oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    return CEnumerator.ReturnCode.Failed;
                }
                DataSet oDsSubmitTimesheetRequests = new DataSet();
                List<string> oArrFilter = new List<string>();
                // Field<int>("REQUEST_ID") needs a non-null integer column. A null or differently
                // typed value throws, and the catch turns it into an exception message.
                int iCount = oDsInput.Tables["REVIEW_DTL"].Rows.Count;

                msRequestId = string.Empty;
                // The ids are joined into one filter: for example, requests 12 and 15 give
                // "12,15", which is the only argument to TimeSheet query 89.
                msRequestId = string.Join(",", oDsInput.Tables["REVIEW_DTL"].AsEnumerable().Select(x => x.Field<int>("REQUEST_ID")).ToList());

                arrrequestids = oDsInput.Tables["REVIEW_DTL"].AsEnumerable().Select(x => x.Field<int>("REQUEST_ID")).ToList();

                // If REVIEW_DTL has no rows, oDs stays null and the check below returns Failed
                // before any transaction is started.
                if (iCount > 0)
                {
                    oArrFilter = new List<string>();
                    oDs = new DataSet();
                    oArrFilter.Add(msRequestId);
                    msSQL = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, 89, oArrFilter);

                    oDs = oDBManager.GetData(msSQL, false);
                }
                // The rows of query 89 drive the main loop and must supply REQUEST_ID, STATUS,
                // LOGIN_NAME and ORDER_ID.
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    // Order ids are de-duplicated: for example, rows with orders 7, 7 and 9 give
                    // "7,9" for query 101, whose rows supply APPROVER and APPROVER_USER_ID per
                    // ORDER_ID and REQUEST_ID.
                    msOrderIds = string.Join(",", oDs.Tables[0].AsEnumerable().Select(x => x.Field<int>("ORDER_ID")).Distinct().ToList());
                    oDsSubmitTimesheetRequests = new DataSet();
                    oArrFilter = new List<string>();
                    oArrFilter.Add(msOrderIds);
                    msSQL = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, 101, oArrFilter);
                    oDsSubmitTimesheetRequests = oDBManager.GetData(msSQL, false);
                }
                else
                {
                    // No message is added here, and nothing needs rolling back because the
                    // transaction has not been started yet.
                    return CEnumerator.ReturnCode.Failed;
                }
                // The transaction starts only after both reads. From here on, any early return or
                // exception leaves oeRC Failed with oeProcessRC Succeed, so finally rolls the
                // transaction back.
                oeProcessRC = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);
                if (oeProcessRC == CEnumerator.ReturnCode.Failed)
                {
                    return CEnumerator.ReturnCode.Failed;
                }
                // One pass per row of query 89. If a value does not parse, TryParse sets
                // iRequestId or iStatusId to 0.
                for (int j = 0; j < oDs.Tables[0].Rows.Count; j++)
                {
                    iRoutingId = -1;
                    iRunId = -1;
                    iRoutingSubId = -1;
                    Int32.TryParse(oDs.Tables[0].Rows[j]["REQUEST_ID"].ToString(), out iRequestId);
                    Int32.TryParse(oDs.Tables[0].Rows[j]["STATUS"].ToString(), out iStatusId);
                    // For status 3, the routing row is looked up by request id, the "TRQ" type and
                    // the request's own LOGIN_NAME (WorkFlow query 149). The run is then resumed
                    // at its SENT_TO_STAGE_ID with the current user as the resource.
                    if(iStatusId == 3)
                    {
                        oWFResumeDs = new DataSet();
                        oDsSentToIds = new DataSet();

                        oArrFilter = new List<string>();
                        oArrFilter.Add(iRequestId.ToString());
                        oArrFilter.Add("TRQ");
                        oArrFilter.Add(oDs.Tables[0].Rows[j]["LOGIN_NAME"].ToString());
                        msSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, 149, oArrFilter);
                        oDsSentToIds = oDBManager.GetData(msSQL, false);

                        iRunId = -1;
                        iRoutingId = -1;
                        iRoutingSubId = -1;
                        // When no routing row is found, the resume is skipped silently and the
                        // request still goes on to ProcessRequest below.
                        if (oDsSentToIds != null && oDsSentToIds.Tables.Count > 0 && oDsSentToIds.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(oDsSentToIds.Tables[0].Rows[0]["RUN_ID"].ToString(), out iRunId);
                            Int32.TryParse(oDsSentToIds.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId);
                            Int32.TryParse(oDsSentToIds.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                            Int32.TryParse(oDsSentToIds.Tables[0].Rows[0]["SENT_TO_STAGE_ID"].ToString(), out iNextStageId);

                            oWFResumeDs = new DataSet();
                            // The input tables come from the workflow's own schema, so the column
                            // names set below must match it.
                            oWorkFlow.GetInputSchema(CEnumerator.Workflow.Operations.ResumeTRQRequest, ref oWFResumeDs);
                            orRow = oWFResumeDs.Tables["INPUT_MAIN"].NewRow();
                            orRow["PROCESS_ID"] = 1;
                            orRow["RUN_ID"] = iRunId;
                            orRow["STAGE_ID"] = iNextStageId;
                            // Workflow mail is turned off here; approvers are notified by the bulk
                            // mail built after the loop.
                            orRow["MAIL_REQUIRED"] = 0;
                            orRow["ROUTING_COMMENTS"] = "ReAssign";
                            oWFResumeDs.Tables["INPUT_MAIN"].Rows.Add(orRow);

                            orRow = oWFResumeDs.Tables["INPUT_RESOURCES"].NewRow();
                            orRow["PROCESS_ID"] = 1;
                            orRow["ROUTING_SUB_ID"] = iRoutingSubId;
                            orRow["LOGIN_NAME"] = moBaton.msLoginName;
                            orRow["RESOURCE_TYPE"] = 2;
                            orRow["ADD_UPDATE_DELETE_REOPEN"] = 0;
                            oWFResumeDs.Tables["INPUT_RESOURCES"].Rows.Add(orRow);

                            oReturn = oWorkFlow.WFProcess(CEnumerator.Workflow.Operations.ResumeTRQRequest, ref oWFResumeDs, true);
                            // Failed or NoRows from the resume aborts the whole batch and rolls it
                            // back. A Warning replaces moBaton.Messages with an empty set, which
                            // also drops any messages added earlier in this call.
                            if (oReturn == CEnumerator.ReturnCode.Failed || oReturn == CEnumerator.ReturnCode.NoRows)
                            {
                                bProceed = false;
                                return CEnumerator.ReturnCode.Failed;
                            }
                            else if (oReturn == CEnumerator.ReturnCode.Warning && moBaton.Messages.Count > 0)
                            {
                                moBaton.Messages = new CMessages();
                            }
                        }
                    }
                    // The second lookup uses the current user's login, not the request's, so it
                    // finds the routing row for this user, including one the resume above has just
                    // set up.
                    iRoutingId = -1;
                    iRunId = -1;
                    iRoutingSubId = -1;
                    iNewStageInstanceId = -1;
                    oDsSentToIds = new DataSet();

                    oArrFilter = new List<string>();
                    oArrFilter.Add(iRequestId.ToString());
                    oArrFilter.Add("TRQ");
                    oArrFilter.Add(moBaton.msLoginName);
                    msSQL = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlow, 149, oArrFilter);
                    oDsSentToIds = oDBManager.GetData(msSQL, false);
                    if (oDsSentToIds != null && oDsSentToIds.Tables.Count > 0 && oDsSentToIds.Tables[0].Rows.Count > 0)
                    {
                        Int32.TryParse(oDsSentToIds.Tables[0].Rows[0]["RUN_ID"].ToString(), out iRunId);
                        Int32.TryParse(oDsSentToIds.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId);
                        Int32.TryParse(oDsSentToIds.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                        Int32.TryParse(oDsSentToIds.Tables[0].Rows[0]["SENT_TO_STAGE_ID"].ToString(), out iNewStageInstanceId);
                    }

                    // If no routing row was found, RUN_ID, ROUTING_ID and ROUTING_SUB_ID go to the
                    // workflow as -1.
                    oWFDs = new DataSet();
                    oWorkFlow.GetInputSchema(CEnumerator.Workflow.Operations.ProcessRequest, ref oWFDs);
                    orRow = oWFDs.Tables["INPUT_MAIN"].NewRow();
                    orRow["PROCESS_ID"] = 1;
                    orRow["RUN_ID"] = iRunId;
                    orRow["ROUTING_ID"] = iRoutingId;
                    orRow["ROUTING_SUB_ID"] = iRoutingSubId;
                    oWFDs.Tables["INPUT_MAIN"].Rows.Add(orRow);

                    orRow = oWFDs.Tables["INPUT_STAGES"].NewRow();
                    orRow["PROCESS_ID"] = 1;
                    // The stage that is auto-approved is the other one: SENT_TO_STAGE_ID 1 gives
                    // STAGE_ID 2. Any other value, including 2 or -1 when not found, gives
                    // STAGE_ID 1. The approver resources below are assigned to that same stage.
                    if(iNewStageInstanceId == 1)
                    {
                        iPreviousStageInstanceId = 2;
                        orRow["STAGE_ID"] = 2;
                    }
                    else
                    {
                        iPreviousStageInstanceId = 1;
                        orRow["STAGE_ID"] = 1;
                    }
                    orRow["APPROVAL_OF_STAGE"] = 0;
                    orRow["STAGE_TYPE"] = (int)CEnumerator.WFStagesType.AutoApprove;
                    // If any REVIEW_DTL row for this request has REMARKS, the comment is the
                    // REMARKS of the first matching row; otherwise it is "Review".
                    if (oDsInput.Tables["REVIEW_DTL"].AsEnumerable().Where(x => x.Field<int>("REQUEST_ID") == iRequestId && x.Field<string>("REMARKS") != null).ToList().Count>0)
                    {
                        orRow["ROUTING_COMMENTS"] = oDsInput.Tables["REVIEW_DTL"].AsEnumerable().Where(x => x.Field<int>("REQUEST_ID") == iRequestId).Select(x => x.Field<string>("REMARKS")).FirstOrDefault();
                    }
                    else
                    {
                        orRow["ROUTING_COMMENTS"] = "Review";
                    }
                    oWFDs.Tables["INPUT_STAGES"].Rows.Add(orRow);
                    // When query 101 returned no approver rows, the workflow call and the status
                    // update are skipped for every request, and only the resume above can have
                    // run.
                    if (oDsSubmitTimesheetRequests != null && oDsSubmitTimesheetRequests.Tables.Count > 0
                            && oDsSubmitTimesheetRequests.Tables[0].Rows.Count > 0)
                    {
                        // Both values are inserted into the Select expression as they are. An
                        // empty ORDER_ID produces an expression that DataTable.Select cannot
                        // parse, and the exception ends in the catch with a rollback.
                        rows = oDsSubmitTimesheetRequests.Tables[0].Select("ORDER_ID=" + oDs.Tables[0].Rows[j]["ORDER_ID"].ToString()+" AND REQUEST_ID="+ iRequestId);
                        // Each matching row adds one resource on the chosen stage. With no
                        // matching rows, ProcessRequest still runs, but with no resources.
                        for(int i=0; i< rows.Count(); i++)
                        {
                            msLoginName = rows[i]["APPROVER"].ToString();

                            orRow = oWFDs.Tables["INPUT_RESOURCES"].NewRow();
                            orRow["PROCESS_ID"] = 1;
                            orRow["LOGIN_NAME"] = msLoginName;
                            orRow["STAGE_ID"] = iPreviousStageInstanceId;
                            orRow["EXTERNAL_OPERATION_ID"] = (int)CEnumerator.WorkflowExtOperations.Execute;
                            orRow["RESOURCE_TYPE"] = 2;
                            oWFDs.Tables["INPUT_RESOURCES"].Rows.Add(orRow);
                            // Convert.ToInt32 throws on a non-numeric id. For example, approvers
                            // 40 and 41 on request 12 and 41 on request 15 leave arrApprovers as
                            // [40, 41].
                            if (!arrApprovers.Contains(Convert.ToInt32(rows[i]["APPROVER_USER_ID"].ToString())))
                            { 
                                arrApprovers.Add(Convert.ToInt32(rows[i]["APPROVER_USER_ID"].ToString()));
                            }
                        }

                        // The same failure handling as the resume applies: Failed or NoRows aborts
                        // and rolls back, and a Warning clears the baton messages.
                        oReturn = oWorkFlow.WFProcess(CEnumerator.Workflow.Operations.ProcessRequest, ref oWFDs, true);
                        if (oReturn == CEnumerator.ReturnCode.Failed || oReturn == CEnumerator.ReturnCode.NoRows)
                        {
                            bProceed = false;
                            return CEnumerator.ReturnCode.Failed;
                        }
                        else if (oReturn == CEnumerator.ReturnCode.Warning && moBaton.Messages.Count > 0)
                        {
                            moBaton.Messages = new CMessages();
                        }

                        // TimeSheet query 1010 takes the request id and the Approved status code.
                        // Any result other than Succeed aborts the batch and rolls it back.
                        oArrFilter = new List<string>();
                        oArrFilter.Add(iRequestId.ToString());
                        oArrFilter.Add(((int)CEnumerator.WRTimeStatus.Approved).ToString());
                        msSQL = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, 1010, oArrFilter);
                        if(oDBManager.ExecuteSQL(msSQL) != CEnumerator.ReturnCode.Succeed)
                        {
                            bProceed = false;
                            return CEnumerator.ReturnCode.Failed;
                        }
                    }
                   
                }

                // The mail request is built before the commit but is only framed and sent after
                // it. If no approvers were collected, mailList stays empty.
                oNotifyApprovers = new MailRequest();
                oNotifyApprovers.mailList = new List<MailList>();
                oDsMailDetails = new DataSet();
                for (int i = 0; i < arrApprovers.Count() ; i++)
                {
                    oMailList = new MailList();
                    oMailList.PROCESS_ID = iProcessId + i;
                    oMailList.mailHeader = new MailHeader();
                    // Every header shares the same list of all reviewed request ids, so each
                    // approver's mail refers to the whole batch, not only to their own requests.
                    oMailList.mailHeader.OBJECT_ID = arrrequestids;
                    oMailList.mailHeader.OPERATION_ID = (int)CEnumerator.OperationsList.APPROVE_TRQ;
                    oMailList.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.SubOperationsList.TRQMAIL;
                    oMailList.mailHeader.EXT_MAIL_TYPE = (int)CEnumerator.ExtMailType.Approve_TRQ;
                    oMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.ContentType.MultipleObject;
                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                    oMailList.mailInternalUsers.Add(new MailInternalUser() { USER_ID = arrApprovers[i], MAIL_MODE = (int)CEnumerator.MailMode.Normal });
                    oNotifyApprovers.mailList.Add(oMailList);
                }
                // oeProcessRC is reset before committing so that finally neither commits again nor
                // rolls back. If the commit fails, the failure is logged and Failed is returned.
                if (oeProcessRC == CEnumerator.ReturnCode.Succeed && bProceed)
                {
                    oeProcessRC = CEnumerator.ReturnCode.NoRows;
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Succeed)
                    {
                        moTool.TransactionErrorLogger("Method Name : Review time request" + "\t" + " Transaction Commit Failed", null);
                        return CEnumerator.ReturnCode.Failed;
                    }
                    oeRC = CEnumerator.ReturnCode.Succeed;
                }
                else if (oeProcessRC == CEnumerator.ReturnCode.NoRows)
                {
                    oeRC = CEnumerator.ReturnCode.Succeed;
                }
                // Because && short-circuits, FrameMailStructure runs only after a successful
                // commit, and it fills oDsMailDetails that the task then reads.
                if (oeRC == CEnumerator.ReturnCode.Succeed && oNotifyApprovers != null && bProceed && new CMail(ref moBaton).FrameMailStructure(oNotifyApprovers, ref oDsMailDetails)==CEnumerator.ReturnCode.Succeed && 
                    oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    // The background CMail is built on the baton returned by CopyBaton rather than
                    // on moBaton itself.
                    CBaton oCBaton = new CUtility(ref moBaton).CopyBaton(moBaton);
                    CMail oMailThread = new CMail(ref oCBaton);
                    // The mail task is not awaited and its result is not checked; it starts only
                    // after the commit above has succeeded.
                    System.Threading.Tasks.Task.Factory.StartNew(() => { oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.InsertMail, ref oDsMailDetails, true, false); });
                }
            }
            catch (Exception ex)
            {
                // oeRC is still Failed here, so finally rolls back any transaction this call left
                // open.
                msErrorMessage = new List<string>();
                msErrorMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)Wrench_Shared.CEnumerator.Messages.ExceptionMessage, msErrorMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // On the normal path oeProcessRC is already NoRows by this point, so these
                // branches only act when a return or exception left the transaction open. In that
                // case they roll it back and log the failure if the rollback fails.
                oDiagnosisManager.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);
                if (oeRC == CEnumerator.ReturnCode.Succeed)
                {
                    if (oeProcessRC == CEnumerator.ReturnCode.Succeed)
                    {
                        oeProcessRC = CEnumerator.ReturnCode.NoRows;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Succeed)
                        {
                            moTool.TransactionErrorLogger("Method Name : Review TimeSheet" + "\t" + " Transaction Commit Failed", null);
                            oeRC = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }
                else
                {
                    if (oeProcessRC == CEnumerator.ReturnCode.Succeed)
                    {
                        oeProcessRC = CEnumerator.ReturnCode.NoRows;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Succeed)
                        {
                            moTool.TransactionErrorLogger("Method Name : Review TimeSheet" + "\t" + " Transaction Rollback Failed", null);
                            oeRC = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }
                oDiagnosisManager = null; oDBManager = null;
                msErrorMessage = null;
                moTool = null; orRow = null;
            }
            return oeRC;
        }
        /// <summary>
        /// Checks the submit input: INPUT_MAIN must carry PROCESS_ID, and SUBMIT_DTL must carry
        /// PROCESS_ID and REQUEST_ID. It returns Succeed only when both checks pass, and Failed on
        /// null or empty input and on an exception.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataSubmitTimeRequest(DataSet oDsInput)
        {
            CDiagnostics oDiagnosisManager = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oeRC = CEnumerator.ReturnCode.Failed;
            string msSource = string.Empty;
            string msInput = string.Empty;
            string msOpColName = string.Empty;
            List<CMessage> omessageError = null;
            List<String> msErrorMessage = null;
            bool bMainDTPointer = false;
            bool bOkDTPointer = false;
            
            try
            {
                oDiagnosisManager.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartFunction);
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)Wrench_Shared.CEnumerator.Messages.ErrorInput, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                    return CEnumerator.ReturnCode.Failed;
                }
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
                omessageError = new List<CMessage>();
                // Both tables are checked even when the first check fails, so omessageError
                // gathers the errors from both in one call.
                msSource = "INPUT_MAIN";
                msInput = "PROCESS_ID";
                msOpColName = "PROCESS_ID";
                bMainDTPointer = oTools.ValidateInputDataTable(CEnumerator.Modules.TimeSheet, ref omessageError, ref oDsInput, msSource, msInput, msOpColName, null);
                msSource = "SUBMIT_DTL";
                msInput = "PROCESS_ID,REQUEST_ID";
                msOpColName = "PROCESS_ID,REQUEST_ID";
                bOkDTPointer = oTools.ValidateInputDataTable(CEnumerator.Modules.TimeSheet, ref omessageError, ref oDsInput, msSource, msInput, msOpColName, null);
                // Both flags must be true. Otherwise oeRC keeps its initial Failed.
                if (bMainDTPointer)
                {
                    if (bOkDTPointer)
                    {
                        oeRC = CEnumerator.ReturnCode.Succeed;
                    }
                }
            }
            catch (Exception ex)
            {
                msErrorMessage = new List<string>();
                msErrorMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)Wrench_Shared.CEnumerator.Messages.ExceptionMessage, msErrorMessage, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
            }
            finally
            {
                // Collected validation errors are copied to the baton in finally, so they are
                // reported even when an exception cut the checks short.
                if (omessageError != null && omessageError.Count > 0)
                {
                    moBaton.Messages.AddRange(omessageError);
                }
                oDiagnosisManager.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);
                oDiagnosisManager = null; omessageError = null;
                msErrorMessage = null;
            }
            return oeRC;
        }
    }
}
