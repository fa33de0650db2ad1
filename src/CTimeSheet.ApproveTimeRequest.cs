/*
 * Approves a batch of time requests. It validates the input and runs a review step for the
 * requests a lookup returns. Then, inside one database transaction, it sends each request through
 * workflow approval and checks that its route completed. Last, it queues notification mail in the
 * background and commits. The request ids in the APPROVE_DTL input table drive two lookups, and
 * the rows of the first lookup steer both the approval loop and the mail grouping. The flag
 * bISFail stays true until a step fails and gates both mail and commit, while oTransactionStatus
 * tells the finally block whether a transaction is still open to roll back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using System.Dynamic;
using Wrench_FileManager;
using System.Web;
using Wrench_Radar;
using Wrench_DataContract;
using Wrench_DataContract.Mail;

namespace PelvaNix
{
    public partial class CTimeSheet
    {
        /// <summary>
        /// Returns Success only when bISFail is still true at the end and the transaction either
        /// commits or began with Warning. Each early return, failed workflow call or incomplete
        /// route yields Failure. A first lookup that returns a table with zero rows still ends in
        /// Success, because the loop and the mail are skipped while bISFail stays true.
        /// </summary>
        public CEnumerator.ReturnCode ApproveTimeRequest(DataSet oDsInput)
        {
            CWorkBreakdownStructure oWrkBrkdwnStr = new CWorkBreakdownStructure(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CUtility oUty = new CUtility(ref moBaton);

            string strSql = string.Empty;
            int iNoOfRecords = 0;
            int iRunId = -1;
            int iRoutingId = -1;
            int iRoutingSubId = -1;
            int iRequestId = 0;
            int iRsStageid = -1;
            int iResult = -1;

            string sRequestId = string.Empty;
            string sSpecifyingType = string.Empty;

            // Starts as Failure, so every path that never reaches an explicit Success assignment,
            // the catch block included, returns Failure.
            CEnumerator.ReturnCode oReturnValue = CEnumerator.ReturnCode.Failure;
            // Starts as Warning rather than Success, so returns taken before the transaction
            // begins leave the finally block with nothing to commit or roll back.
            CEnumerator.ReturnCode oTransactionStatus = CEnumerator.ReturnCode.Warning;

            CTools oWrenchTools = null;

            List<string> lstMessageParams = null;

            List<string> lstParams = null;

            DataSet oDsRequestDtl = null;
            DataSet oDsGetRequestGet = null;
            DataSet oDsInputSchema = null;
            DataSet oDsrequestStatus = null;
            DataSet oDsGetRunId = null;
            DataSet oDsGetEmail = null;
            DataSet oDsMailDetails = null;

            List<int> lstRequestIds = new List<int>();
            CWorkflow oWorkflow = new CWorkflow(ref moBaton);

            int iRouteResultCount = -1;

            string sRequestsId = string.Empty;
            // True until some step fails. Each failure path below sets it to false, and both the
            // mail and the commit require it to be true.
            bool bISFail = true;
            DataRow[] oDrEachItems = null;

            MailRequest oMailRequest = new MailRequest();
            // Base for numbering the mail lists: with 1 here, the first, second and third groups
            // get PROCESS_ID 1, 2 and 3.
            int iGetProcessId = 1;
            List<int> lstUserId;

            try
            {
                //=========================REQUEST DIAGNOSIS=========================
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Request);
                //================================END================================

                CUtility ouUty = new CUtility(ref moBaton);
                oWrenchTools = new CTools(ref moBaton);

                // Guards the row accesses below, which assume the tables exist; nothing has
                // touched the database yet.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, 2, null, 1));
                    return CEnumerator.ReturnCode.Failure;
                }

                // Validation runs before any query, so failing here returns without a transaction
                // to clean up.
                if (ValidateApproveTimeRequest(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return CEnumerator.ReturnCode.Failure;
                }

                oDsRequestDtl = new DataSet();
                sSpecifyingType = string.Empty;

                //REQUEST ID'S FOR THE SPECIFYING TYPE
                sRequestsId = string.Join(",", oDsInput.Tables["APPROVE_DTL"].AsEnumerable().Select(x => x.Field<int>("REQUEST_ID")).ToList());
                // With no APPROVE_DTL rows, both lookups are skipped and oDsGetRequestGet stays
                // null, which later sends the approval branch to set bISFail to false.
                if (sRequestsId.Length > 0)
                {
                    lstParams = new List<string>();
                    oDsGetRequestGet = new DataSet();
                    lstParams.Add(sRequestsId);
                    lstParams.Add(moBaton.iUserId.ToString());
                    // The first lookup, keyed by the ids and the current user, supplies the
                    // REQUEST_ID, STATUS and LOGIN_NAME rows that the approval loop walks and the
                    // mail step later reuses.
                    strSql = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, 96, lstParams);

                    oDsGetRequestGet = oDBMgr.GetData(strSql, false);

                    lstParams = new List<string>();
                    oDsGetEmail = new DataSet();
                    lstParams.Add(sRequestsId);
                    lstParams.Add(moBaton.iUserId.ToString());
                    // The second lookup decides which requests go through the review step before
                    // approval.
                    strSql = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, 95, lstParams);

                    oDsGetEmail = oDBMgr.GetData(strSql, false);
                }

                if (oDsGetEmail != null && oDsGetEmail.Tables.Count > 0 && oDsGetEmail.Tables[0].Rows.Count > 0)
                {
                    oDsrequestStatus = GetSchemaReviewTimeRequest();
                    DataRow oDr = oDsrequestStatus.Tables["INPUT_MAIN"].NewRow();
                    // The PROCESS_ID is read from row 0 of INPUT_MAIN, so the input must carry at
                    // least one such row or an exception is raised.
                    oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                    oDsrequestStatus.Tables["INPUT_MAIN"].Rows.Add(oDr);

                    // Distinct ensures a request returned twice gets only one REVIEW_DTL row;
                    // lookup rows 12, 12, 15 give review rows for 12 and 15.
                    List<int> lstRecordAssignId = oDsGetEmail.Tables[0].AsEnumerable().Select(x => x.Field<int>("REQUEST_ID")).Distinct().ToList();
                    for (int i = 0; i < lstRecordAssignId.Count; i++)
                    {
                        DataRow oDrReviewDtl = oDsrequestStatus.Tables["REVIEW_DTL"].NewRow();
                        oDrReviewDtl["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                        oDrReviewDtl["REQUEST_ID"] = lstRecordAssignId[i];
                        oDsrequestStatus.Tables["REVIEW_DTL"].Rows.Add(oDrReviewDtl);

                    }
                    if (oDsrequestStatus != null)
                    {
                        // The review is called before the transaction below is begun, so a review
                        // failure returns Failure with no transaction for this method to roll
                        // back.
                        if (ReviewTimeRequest(oDsrequestStatus) == CEnumerator.ReturnCode.Failure)
                        {
                            bISFail = false;
                            return CEnumerator.ReturnCode.Failure;
                        }
                    }
                }

                // DB transaction starts
                oTransactionStatus = oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);

                // Only Failure aborts here. A Warning from Begin lets the loop run, but the commit
                // below is then skipped and the Warning branch reports Success.
                if (oTransactionStatus == CEnumerator.ReturnCode.Failure)
                {
                    return CEnumerator.ReturnCode.Failure;
                }

                // A null result or one with no tables sets bISFail to false, so mail and commit
                // are skipped and the finally block rolls back.
                if (oDsGetRequestGet != null && oDsGetRequestGet.Tables.Count > 0)
                {
                    oDsRequestDtl = new DataSet();
                    // This row count later gates the mail step.
                    iNoOfRecords = oDsGetRequestGet.Tables[0].Rows.Count;

                    List<string> lstRoutingStatus = new List<string>();


                    for (int iCount = 0; iCount < oDsGetRequestGet.Tables[0].Rows.Count; iCount++)
                    {

                        // Reset for every row so that, when no run row is found, -1 is sent to the
                        // workflow instead of the previous request's ids.
                        iRunId = -1;
                        iRoutingId = -1;
                        iRoutingSubId = -1;                        

                        // TryParse leaves 0 when parsing fails, so an unreadable id becomes
                        // request 0 and an unreadable status matches no workflow state.
                        Int32.TryParse(oDsGetRequestGet.Tables[0].Rows[iCount]["REQUEST_ID"].ToString(), out iRequestId);
                        Int32.TryParse(oDsGetRequestGet.Tables[0].Rows[iCount]["STATUS"].ToString(), out iResult);

                        // A rejected request is first re-routed. The run recorded for the login on
                        // the request row is moved back to its SENT_TO_STAGE_ID stage, with the
                        // current user set as the primary resource, and only then approved below.
                        if (iResult == ((int)CEnumerator.States.WF_REJECT))
                        {
                            oDsGetRunId = new DataSet();
                            lstParams = new List<string>();
                            lstParams.Add(iRequestId.ToString());
                            lstParams.Add("TRQ");
                            // Uses the LOGIN_NAME stored on the request row, while the approval
                            // lookup further down uses the current user's login.
                            lstParams.Add(oDsGetRequestGet.Tables[0].Rows[iCount]["LOGIN_NAME"].ToString());
                            strSql = CSQLManager.GetSQL(CEnumerator.Modules.Projects, (int)CEnumerator.ProjectSQL.WF_RUNID_DETAILS, lstParams);
                            oDsGetRunId = oDBMgr.GetData(strSql, false);

                            iRunId = -1;
                            iRoutingId = -1;
                            iRoutingSubId = -1;

                            // When no run row is found, the re-routing is skipped and the request
                            // still goes on to approval.
                            if (oDsGetRunId != null && oDsGetRunId.Tables.Count > 0 && oDsGetRunId.Tables[0].Rows.Count > 0)
                            {
                                Int32.TryParse(oDsGetRunId.Tables[0].Rows[0]["RUN_ID"].ToString(), out iRunId);
                                Int32.TryParse(oDsGetRunId.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId);
                                Int32.TryParse(oDsGetRunId.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                                Int32.TryParse(oDsGetRunId.Tables[0].Rows[0]["SENT_TO_STAGE_ID"].ToString(), out iRsStageid);
                                
                                oDsInputSchema = new DataSet();
                                oWorkflow.GetInputSchema(CEnumerator.Workflow.Operations.WFProcessList, ref oDsInputSchema);
                                DataRow oDrInput = oDsInputSchema.Tables["INPUT_MAIN"].NewRow();
                                oDrInput["PROCESS_ID"] = 1;
                                oDrInput["RUN_ID"] = iRunId;
                                oDrInput["STAGE_ID"] = iRsStageid;
                                oDrInput["MAIL_REQUIRED"] = 0;
                                oDrInput["ROUTING_COMMENTS"] = "ReAssign";
                                oDsInputSchema.Tables["INPUT_MAIN"].Rows.Add(oDrInput);

                                DataRow oDrInput2 = oDsInputSchema.Tables["INPUT_RESOURCES"].NewRow();
                                oDrInput2["PROCESS_ID"] = 1;
                                oDrInput2["ROUTING_SUB_ID"] = iRoutingSubId;
                                oDrInput2["LOGIN_NAME"] = moBaton.msLoginName;
                                oDrInput2["RESOURCE_TYPE"] = (int)CEnumerator.TaskResourceType.PRIMARY;
                                oDrInput2["ADD_UPDATE_DELETE_REOPEN"] = (int)CEnumerator.ResourceOperation.UPDATE;
                                oDsInputSchema.Tables["INPUT_RESOURCES"].Rows.Add(oDrInput2);

                                iResult = (int)oWorkflow.WFProcess(CEnumerator.Workflow.Operations.WFProcessList, ref oDsInputSchema, true);

                                // Warning is treated as failure. Returning here leaves
                                // oTransactionStatus at Success, so the finally block rolls back
                                // every approval already made in this call.
                                if (iResult == (int)CEnumerator.ReturnCode.Failure || iResult == (int)CEnumerator.ReturnCode.Warning)
                                {
                                    bISFail = false;
                                    return CEnumerator.ReturnCode.Failure;
                                }
                                // The baton's message list is replaced with an empty one, which
                                // drops the informational messages along with any others collected
                                // so far.
                                if (iResult == (int)CEnumerator.ReturnCode.Information && moBaton.Messages.Count > 0)
                                {
                                    moBaton.Messages = new CMessages();
                                }
                            }
                        }

                        //Process operations
                        oDsGetRunId = new DataSet();
                        // Every row, rejected or not, is approved through the run that the lookup
                        // finds for the current user's login.
                        lstParams = new List<string>();
                        lstParams.Add(iRequestId.ToString());
                        lstParams.Add("TRQ");
                        lstParams.Add(moBaton.msLoginName);
                        strSql = CSQLManager.GetSQL(CEnumerator.Modules.Projects, (int)CEnumerator.ProjectSQL.WF_RUNID_DETAILS, lstParams);
                        oDsGetRunId = oDBMgr.GetData(strSql, false);

                        iRunId = -1;
                        iRoutingId = -1;
                        iRoutingSubId = -1;

                        // If no run row comes back, RUN_ID, ROUTING_ID and ROUTING_SUB_ID stay -1
                        // and are passed to WFApproval unchanged.
                        if (oDsGetRunId != null && oDsGetRunId.Tables.Count > 0 && oDsGetRunId.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(oDsGetRunId.Tables[0].Rows[0]["RUN_ID"].ToString(), out iRunId);
                            Int32.TryParse(oDsGetRunId.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId);
                            Int32.TryParse(oDsGetRunId.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                        }
                        oDsInputSchema = new DataSet();
                        oWorkflow.GetInputSchema(CEnumerator.Workflow.Operations.WFApproval, ref oDsInputSchema);
                        DataRow oDr = oDsInputSchema.Tables["INPUT_MAIN"].NewRow();
                        oDr["PROCESS_ID"] = 1;
                        oDr["RUN_ID"] = iRunId;
                        oDr["ROUTING_ID"] = iRoutingId;
                        oDr["ROUTING_SUB_ID"] = iRoutingSubId;
                        oDr["NEED_RELEASED_OBJECT"] = (int)CEnumerator.ReleaseObject.NoIterationsLeft;
                        // Uses the caller's remark when any APPROVE_DTL row for this request has
                        // one. For example, request 15 with REMARKS "ok" gets "ok", and with a
                        // null remark it gets "Approved". The value taken is the first matching
                        // row's remark.
                        if (oDsInput.Tables["APPROVE_DTL"].AsEnumerable().Where(x => x.Field<int>("REQUEST_ID") == iRequestId && x.Field<string>("REMARKS") != null).ToList().Count > 0)
                        {

                            oDr["ROUTING_COMMENTS"] = oDsInput.Tables["APPROVE_DTL"].AsEnumerable().Where(x => x.Field<int>("REQUEST_ID") == iRequestId).Select(x => x.Field<string>("REMARKS")).FirstOrDefault();
                        }
                        else
                        {
                            oDr["ROUTING_COMMENTS"] = "Approved";
                        }
                        oDsInputSchema.Tables["INPUT_MAIN"].Rows.Add(oDr);

                        iResult = (int)oWorkflow.WFProcess(CEnumerator.Workflow.Operations.WFApproval, ref oDsInputSchema, true);

                        // The same outcome handling as the re-routing call: Failure or Warning
                        // returns Failure and leads to a rollback in the finally block.
                        if (iResult == (int)CEnumerator.ReturnCode.Failure || iResult == (int)CEnumerator.ReturnCode.Warning)
                        {
                            bISFail = false;
                            return CEnumerator.ReturnCode.Failure;
                        }
                        if (iResult == (int)CEnumerator.ReturnCode.Information && moBaton.Messages.Count > 0)
                        {
                            moBaton.Messages = new CMessages();
                        }

                        lstParams = new List<string>();
                        lstParams.Add(iRequestId.ToString());
                        lstParams.Add(((int)CEnumerator.States.WF_APPROVAL).ToString());
                        strSql = CSQLManager.GetSQL(CEnumerator.Modules.TimeSheet, (int)CEnumerator.TimeSheetSQL.FIND_IS_COMPLETED, lstParams);
                        // Checks whether the route for this request completed, using the
                        // WF_APPROVAL state. Any result other than Success sets bISFail to false
                        // and stops the loop. The remaining rows are left unprocessed, mail and
                        // commit are skipped, and the finally block rolls back the earlier
                        // approvals.
                        iRouteResultCount = (int)oDBMgr.ExecuteSQL(strSql);

                        if (iRouteResultCount != (int)CEnumerator.ReturnCode.Success)
                        {
                            bISFail = false;
                            break;
                        }

                    }
                }
                else
                {
                    // A missing lookup result counts as a failure for mail, commit and return
                    // value alike.
                    bISFail = false;
                }

                //=========================================
                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();
                oDsMailDetails = new DataSet();

                //MAIL
                if (iNoOfRecords > 0 & bISFail && oDsGetRequestGet != null && oDsGetRequestGet.Tables.Count > 0 && oDsGetRequestGet.Tables[0].Rows.Count > 0)
                {
                    // Distinct ids are rejoined for the next lookup, for example "12,15".
                    sRequestId = string.Join(",", oDsGetRequestGet.Tables[0].AsEnumerable().Select(x => x.Field<int>("REQUEST_ID")).Distinct().ToList());
                    oDsGetRequestGet = new DataSet();
                    lstParams = new List<string>();

                    lstParams.Add(sRequestId);
                    // This lookup's rows carry RNK, REQUEST_ID and USER_ID, and each distinct RNK
                    // becomes one mail.
                    oDsGetRequestGet = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Resources, 344, lstParams), false);

                    if (oDsGetRequestGet != null && oDsGetRequestGet.Tables.Count > 0 && oDsGetRequestGet.Tables[0].Rows.Count > 0)
                    {
                        lstUserId = new List<int>();

                        // RNK must be an Int64 column for Field<Int64>; it is converted to int for
                        // grouping.
                        lstUserId = oDsGetRequestGet.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();
                        for (int iItr = 0; iItr < lstUserId.Count; iItr++)
                        {
                            // The filter string becomes, for example, "RNK = 2" and selects every
                            // row of that group.
                            oDrEachItems = oDsGetRequestGet.Tables[0].Select("RNK = " + lstUserId[iItr]);
                            if (oDrEachItems != null && oDrEachItems.Length > 0)
                            {
                                lstRequestIds = new List<int>();
                                for (int iMailLoop = 0; iMailLoop < oDrEachItems.Length; iMailLoop++)
                                {
                                    lstRequestIds.Add(Convert.ToInt32(oDrEachItems[iMailLoop]["REQUEST_ID"].ToString()));
                                }
                                if (lstRequestIds != null && lstRequestIds.Count() > 0)
                                {
                                    MailList oMailList = new MailList();
                                    // Numbers the groups from iGetProcessId, so groups at index 0
                                    // and 1 get PROCESS_ID 1 and 2.
                                    oMailList.PROCESS_ID = iGetProcessId + iItr;
                                    oMailList.mailHeader = new MailHeader();
                                    oMailList.mailHeader.OBJECT_ID = lstRequestIds;
                                    oMailList.mailHeader.OPERATION_ID = 132;
                                    oMailList.mailHeader.SUB_OPERATION_ID = 4;
                                    oMailList.mailHeader.EXT_MAIL_TYPE = 1;
                                    oMailList.mailHeader.CONTENT_TYPE = 1;
                                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                                    // The recipient is taken from the group's first row only;
                                    // USER_ID on the other rows of the group is not read.
                                    oMailList.mailInternalUsers.Add(new MailInternalUser { USER_ID = Convert.ToInt32(oDrEachItems[0]["USER_ID"]), MAIL_MODE = 0 });
                                    oMailRequest.mailList.Add(oMailList);
                                }
                            }
                        }
                    }

                    if (oMailRequest != null && bISFail)
                    {
                        CMail oMail1 = new CMail(ref moBaton);
                        // FrameMailStructure fills oDsMailDetails. Sending starts only if it
                        // returns Success and produces at least one row.
                        if (oMail1.FrameMailStructure(oMailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.Success)
                        {
                            if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                            {
                                //FOR THREADING
                                CBaton moClonedBaton = new CUtility(ref moBaton).CopyBaton(moBaton);
                                // The background mail object gets the baton returned by CopyBaton
                                // rather than moBaton.
                                CMail oMailThread = new CMail(ref moClonedBaton);

                                // The task is not awaited. It is started before the commit below,
                                // the method returns without waiting for it, and exceptions thrown
                                // inside it never reach the catch here.
                                Task.Factory.StartNew(() =>
                                {
                                    oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.ExtMailSend, ref oDsMailDetails, true);
                                });
                            }
                        }
                    }
                }
                // DB transaction commit
                if (oTransactionStatus == CEnumerator.ReturnCode.Success && bISFail)
                {
                    // Set to Warning before committing, so the finally block neither commits again
                    // nor rolls back, even when this commit fails.
                    oTransactionStatus = CEnumerator.ReturnCode.Warning;
                    if (oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                    {
                        oWrenchTools.TransactionErrorLogger("Method Name : Approve time request" + "\t" + " Transaction Commit Failed");
                        // The finally block sees oReturnValue at Failure and oTransactionStatus at
                        // Warning, so it takes no further transaction action.
                        return CEnumerator.ReturnCode.Failure;
                    }
                    oReturnValue = CEnumerator.ReturnCode.Success;
                }
                else if (oTransactionStatus == CEnumerator.ReturnCode.Warning && bISFail)
                {
                    // Reached only when Begin returned Warning: no commit is issued here, yet the
                    // result is Success.
                    oReturnValue = CEnumerator.ReturnCode.Success;
                }

                //================================End================================
            }
            catch (Exception oException)
            {
                // The exception text becomes the message's first parameter. oReturnValue keeps its
                // earlier value, Failure on every path before the Success assignment, so a
                // transaction already begun is rolled back in the finally block.
                lstMessageParams = new List<string>();
                //Set the required Input to the Params object (as param 1)
                lstMessageParams.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, (int)CEnumerator.FailureMsg.ExceptionError, lstMessageParams, (int)CEnumerator.MessageType.Error));
            }
            finally
            {
                //=========================RESPONSE DIAGNOSIS=========================
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Response);
                //================================END================================
                // DB transaction commit
                if (oReturnValue == CEnumerator.ReturnCode.Success)
                {
                    // Commits only if the result is Success while the status is still Success. On
                    // the normal path the commit above has already set the status to Warning, so
                    // this branch does not commit a second time.
                    if (oTransactionStatus == CEnumerator.ReturnCode.Success)
                    {
                        oTransactionStatus = CEnumerator.ReturnCode.Warning;
                        if (oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oWrenchTools.TransactionErrorLogger("Method Name : Approve TimeSheet" + "\t" + " Transaction Commit Failed");
                            oReturnValue = CEnumerator.ReturnCode.Failure;
                        }
                    }
                }
                else if (oTransactionStatus == CEnumerator.ReturnCode.Success)
                {
                    // Rolls back any transaction still open after a failure. For example, if the
                    // workflow fails on the second request, the first request's approval is undone
                    // here.
                    oTransactionStatus = CEnumerator.ReturnCode.Warning;
                    if (oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                    {
                        oWrenchTools.TransactionErrorLogger("Method Name : Approve TimeSheet" + "\t" + " Transaction Rollback Failed");
                        // For the early returns inside the try block, the return value was fixed
                        // before this block ran, so this assignment only affects paths that reach
                        // the final return.
                        oReturnValue = CEnumerator.ReturnCode.Failure;
                    }
                }

                oDiag = null;
                oDBMgr = null;
                lstParams = null;
                lstMessageParams = null;
                oWrenchTools = null;
                oDsRequestDtl = null;
                oDsInputSchema = null;
                oDsInput = null;

            }
            // Reached after the catch block and on the normal path; early returns above leave with
            // the value they already named.
            return oReturnValue;
        }
    }
}
