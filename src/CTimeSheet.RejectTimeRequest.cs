/*
 * Rejects a batch of time requests. After checking the input dataset, it loads approval rows for
 * the requested ids. For each row it reads the current workflow routing, builds a workflow input
 * dataset that moves the request to a reject stage, runs it, and marks the request rejected, all
 * inside one database transaction. It then groups the rejected requests by the RNK column of a
 * second query and frames one rejection mail per group. The mail goes out on a task that is
 * started only once the transaction has committed, and the finally block rolls back an open
 * transaction whenever the result is not Success.
 */
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_MessageBank;
using System.Linq;
using Wrench_SQLBank;
using Wrench_Utilities;
using System;
using Wrench_DataContract.Mail;
using System.Threading.Tasks;
using System.Web;


namespace PelvaNix
{
    public partial class CTimeSheet
    {
        /// <summary>
        /// Expects a REJECT_DTL table with an integer REQUEST_ID column and a string REMARKS
        /// column. Returns Success only after every approval row has been processed and the commit
        /// succeeded; otherwise the result stays Failure.
        /// </summary>
        public CEnumerator.ReturnCode RejectTimeRequest(DataSet oDsInput)
        {

            CWorkBreakdownStructure oWbs = new CWorkBreakdownStructure(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDatabaseManager = new CDBManager(ref moBaton);
            // Starts as Failure so that every early return reports failure; it is set to Success
            // only on the commit path near the end of the try block.
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Failure;
            DataRow oDr = null;
            CTools oTools = null;
            string sSQL = string.Empty;
            string sLoginNames = string.Empty;
            List<string> sParams = null;
            List<string> sParameters = null;
            DataSet oDsApproval = null;
            string sErrMessage = string.Empty;
            // Tracks whether a transaction is open: it holds the Begin result, and it is reset to
            // None before each commit or rollback so the finally block never ends the same
            // transaction twice.
            CEnumerator.ReturnCode iDBTrans = CEnumerator.ReturnCode.None;
            CUtility oUtility = new CUtility(ref moBaton);
            int iCount = 0;
            string sRequestId = string.Empty;
            int iRequestId = 0;
            bool blnResult = true;
            int[] iRequestIdList = null;
            DataRow[] rows = null;
            MailList oMailDetails = new MailList();
            MailRequest oMailRequest = new MailRequest();
            // Base for the mail PROCESS_ID values; each mail group adds its index to it, so the
            // groups are numbered 1, 2, 3 and so on.
            int iProcessId = 1;
            DataSet oDsMailList = null;
            List<int> RequestIdNos = new List<int>();
            CWorkflow oWorkflow = new CWorkflow(ref moBaton);
            int iRunId = -1;
            int iRoutingId = -1;
            int iRoutingSubId = -1;
            DataSet oDsWfResult = null;
            string sLoginName = string.Empty;
            DataSet oDsIpWf = null;
            CEnumerator.ReturnCode iOWRetVal = CEnumerator.ReturnCode.Failure;
            int iSentToId = -1;
            int iStageId = -1;
            // Created unstarted so that no rejection mail is sent for a batch whose transaction is
            // rolled back or fails to commit.
            Task oMailTask = null;
            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oUtility = new CUtility(ref moBaton);
                oTools = new CTools(ref moBaton);
                // A null dataset or one with no tables is rejected with message TIM 2 before any
                // database work.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIM, 2, null, 1));
                    return iReturnCode;
                }
                // Validation adds its own messages, so nothing is added here before returning
                // Failure.
                if (ValidateRejectTimeRequest(oDsInput) == CEnumerator.ReturnCode.Failure)
                {

                    return iReturnCode;
                }
                #region "Approval for AdminEmployee"

                iCount = oDsInput.Tables["REJECT_DTL"].Rows.Count;
                sRequestId = string.Empty;
                // Builds one comma-separated parameter from all ids; for example, REQUEST_ID
                // values 12 and 15 give "12,15". Field<int> throws on a null REQUEST_ID, and the
                // catch block below turns that into a TIM 1 message.
                sRequestId = string.Join(",", oDsInput.Tables["REJECT_DTL"].AsEnumerable().Select(x => x.Field<int>("REQUEST_ID")).Select(x => x.ToString()).ToList());
                if (iCount > 0)
                {
                    sParams = new List<string>();
                    oDsApproval = new DataSet();
                    sParams.Add(sRequestId);
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.TIM, 89, sParams);

                    oDsApproval = oDatabaseManager.GetData(sSQL);
                }

                // No matching approval rows means nothing to reject, so the method fails before
                // any transaction is opened.
                if (oDsApproval == null || oDsApproval.Tables.Count <= 0 || oDsApproval.Tables[0].Rows.Count <= 0)
                {
                    blnResult = false;
                    return iReturnCode;
                }


                #endregion
                sParameters = new List<string>();
                // The transaction is opened only after the read above, so the workflow calls and
                // status updates in the loop all run inside it.
                iDBTrans = oDatabaseManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);    //Begining Transaction
                if (iDBTrans == CEnumerator.ReturnCode.Failure)
                {
                    return CEnumerator.ReturnCode.Failure;
                }
                // Iterates the rows returned by query TIM 89, not the input rows, so only requests
                // that query returns are rejected; LOGIN_NAME is taken from the same row.
                for(int iRequestCount = 0; iRequestCount < oDsApproval.Tables[0].Rows.Count; iRequestCount++)
                {
                    // Reset so that a value parsed for the previous request cannot carry over into
                    // this request's stage choice.
                    iSentToId= -1;iRunId = -1;iRoutingId = -1;iStageId = -1;

                    // On a parse failure TryParse leaves iRequestId at 0.
                    int.TryParse(oDsApproval.Tables[0].Rows[iRequestCount]["REQUEST_ID"].ToString(), out iRequestId);

                    oDsWfResult = new DataSet();
                    sParams = new List<string>();
                    sParams.Add(iRequestId.ToString());
                    sParams.Add("TRQ");
                    sParams.Add(moBaton.msLoginName);

                    // Looks up the workflow run for this request using the request id, the "TRQ"
                    // code and the current login; only the first returned row is used. An empty
                    // result adds message PMT 126 and fails the batch, and the finally block then
                    // rolls back the earlier requests.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PMT, 149, sParams);
                    oDsWfResult = oDatabaseManager.GetData(sSQL);

                    if (oDsWfResult != null && oDsWfResult.Tables.Count > 0 && oDsWfResult.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsWfResult.Tables[0].Rows[0]["RUN_ID"].ToString(), out iRunId);
                        int.TryParse(oDsWfResult.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId);
                        int.TryParse(oDsWfResult.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                        int.TryParse(oDsWfResult.Tables[0].Rows[0]["SENT_TO_STAGE_ID"].ToString(), out iSentToId);
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PMT, 126));
                        blnResult = false;
                        return iReturnCode;
                    }
                    oDsIpWf = new DataSet();

                    // The input schema supplies the INPUT_MAIN, INPUT_STAGES and INPUT_RESOURCES
                    // tables, which are filled here with PROCESS_ID 1 linking their rows.
                    oWorkflow.GetInputSchema(CEnumerator.Workflow.Operations.WorkflowMiddleToApproval, ref oDsIpWf);
                    oDr = oDsIpWf.Tables["INPUT_MAIN"].NewRow();

                    oDr["PROCESS_ID"] = 1;
                    oDr["RUN_ID"] = iRunId;
                    oDr["ROUTING_ID"] = iRoutingId;
                    oDr["ROUTING_SUB_ID"] = iRoutingSubId;
                    oDsIpWf.Tables["INPUT_MAIN"].Rows.Add(oDr);

                    oDr = oDsIpWf.Tables["INPUT_STAGES"].NewRow();
                    oDr["PROCESS_ID"] = 1;

                    // A request currently sent to MIDDLE_APPROVAL moves to MIDDLE_REJECT. Any
                    // other stage, including -1 when SENT_TO_STAGE_ID is missing or unparsable,
                    // moves to REVIEWER_REJECT. iStageId keeps the choice for the resource row
                    // below.
                    if(iSentToId== (int)CEnumerator.WfStages.MIDDLE_APPROVAL)
                    {
                        iStageId = (int)CEnumerator.WfStages.MIDDLE_REJECT;
                        oDr["STAGE_ID"] = (int)CEnumerator.WfStages.MIDDLE_REJECT;
                    }
                    else
                    {
                        iStageId = (int)CEnumerator.WfStages.REVIEWER_REJECT;
                        oDr["STAGE_ID"] = (int)CEnumerator.WfStages.REVIEWER_REJECT;
                    }
                    
                    oDr["APPROVAL_OF_STAGE"] = 0;
                    oDr["STAGE_TYPE"] = 4; 
                    // REMARKS is copied only when a non-null one exists for this request;
                    // otherwise the literal "Reject" is used. With duplicate request ids,
                    // FirstOrDefault takes the first non-null remark.
                    if (oDsInput.Tables["REJECT_DTL"].AsEnumerable().Where(x => x.Field<int>("REQUEST_ID") == iRequestId && x.Field<string>("REMARKS") != null).ToList().Count > 0)
                        {
                           oDr["ROUTING_COMMENTS"]= oDsInput.Tables["REJECT_DTL"].AsEnumerable().Where(x => x.Field<int>("REQUEST_ID") == iRequestId && x.Field<string>("REMARKS") != null).Select(x => x.Field<string>("REMARKS")).FirstOrDefault();
                        }
                        else
                        {
                           oDr["ROUTING_COMMENTS"]= "Reject";
                        }
                   
                    oDsIpWf.Tables["INPUT_STAGES"].Rows.Add(oDr);
                    // The login from the approval row becomes the employee resource attached to
                    // the chosen reject stage.
                    sLoginName = oDsApproval.Tables[0].Rows[iRequestCount]["LOGIN_NAME"].ToString();
                    oDr = oDsIpWf.Tables["INPUT_RESOURCES"].NewRow();
                    oDr["PROCESS_ID"] = 1;
                    oDr["LOGIN_NAME"] = sLoginName;
                    oDr["STAGE_ID"] = iStageId;
                    oDr["EXTERNAL_OPERATION_ID"] = (int)CEnumerator.ApprovalOperations.TIMERQ;
                    oDr["RESOURCE_TYPE"] = (int)CEnumerator.ResourceType.Employee;
                    oDsIpWf.Tables["INPUT_RESOURCES"].Rows.Add(oDr);

                    // Both Failure and None from the workflow abort the whole batch, which is
                    // rolled back in the finally block.
                    iOWRetVal = oWorkflow.WFProcess(CEnumerator.Workflow.Operations.WorkflowMiddleToApproval, ref oDsIpWf, true);

                    if (iOWRetVal == CEnumerator.ReturnCode.Failure || iOWRetVal == CEnumerator.ReturnCode.None)
                    {
                        blnResult = false;
                        return iReturnCode;
                    }

                    // PARTIAL_SUCCESS is treated as success. Replacing the collection discards
                    // every message on moBaton, including any added earlier in this call.
                    if (iOWRetVal == CEnumerator.ReturnCode.PARTIAL_SUCCESS && moBaton.Messages.Count > 0)
                    {
                       
                        moBaton.Messages = new CMessages();
                    }

                    sParams = new List<string>();
                    sParams.Add(iRequestId.ToString());
                    sParams.Add(((int)CEnumerator.TrdReqApprovalStatus.REJECTED).ToString());
                    // Writes the REJECTED status for this request through query TIM 1010; any
                    // result other than Success fails the batch.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.TIM, 1010, sParams);

                    if (oDatabaseManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Success)
                    {
                        blnResult = false;
                        return iReturnCode;
                    }
                }
                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();
                oDsMailList = new DataSet();
                #region "Department Approval"
                if (iCount > 0)
                {
                    oDsApproval = new DataSet();
                    sParams = new List<string>();
                    sParams.Add(sRequestId);
                    // The mail query reuses the same comma-separated id list that was built from
                    // the input.
                    oDsApproval = oDatabaseManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MAI, 344, sParams));

                    if (oDsApproval != null && oDsApproval.Tables.Count > 0 && oDsApproval.Tables[0].Rows.Count > 0)
                    {
                        iRequestIdList = new int[0];
                        // RNK is read as Int64 and narrowed to int, and its distinct values define
                        // the mail groups; for example, rows with RNK 1, 1 and 2 give [1, 2] and
                        // so two mails.
                        iRequestIdList = oDsApproval.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToArray();

                        for (int iRequestIdCount = 0; iRequestIdCount < iRequestIdList.Length; iRequestIdCount++)
                        {
                            // The filter text is built from an int, so it is a plain numeric
                            // comparison that selects the rows of one group.
                            rows = oDsApproval.Tables[0].Select(@"RNK = " + iRequestIdList[iRequestIdCount]);
                            if (rows != null && rows.Length > 0)
                            {
                                RequestIdNos = new List<int>();
                                for (int iRequestIdCount1 = 0; iRequestIdCount1 < rows.Length; iRequestIdCount1++)
                                {
                                    RequestIdNos.Add(Convert.ToInt32(rows[iRequestIdCount1]["REQUEST_ID"].ToString()));
                                }
                                if (RequestIdNos != null && RequestIdNos.Count() > 0)
                                {

                                    oMailDetails = new MailList();
                                    oMailDetails.PROCESS_ID = iProcessId + iRequestIdCount;
                                    oMailDetails.mailHeader = new MailHeader();
                                    // All request ids in the group go into a single mail header as
                                    // its object ids.
                                    oMailDetails.mailHeader.OBJECT_ID = RequestIdNos;
                                    oMailDetails.mailHeader.OPERATION_ID = 133;
                                    oMailDetails.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.TrdReqApprovalOperations.REJECTED;
                                    oMailDetails.mailHeader.EXT_MAIL_TYPE = (int)Wrench_Shared.CEnumerator.MermaidMailType.WARNING;
                                    oMailDetails.mailHeader.CONTENT_TYPE = ((int)Wrench_Shared.CEnumerator.CommonContentType.Reject);

                                    oMailDetails.mailInternalUsers = new List<MailInternalUser>();
                                    // The single recipient is the USER_ID of the group's first
                                    // row; USER_ID values on the other rows of the group are not
                                    // used.
                                    oMailDetails.mailInternalUsers.Add(new MailInternalUser() { USER_ID = Convert.ToInt32(rows[0]["USER_ID"]), MAIL_MODE = 0 });

                                    oMailRequest.mailList.Add(oMailDetails);
                                }

                            }
                        }
                    }
                }
                if (oMailRequest != null && blnResult)
                {
                    // The task is created only when framing succeeds and yields at least one mail
                    // row; otherwise oMailTask stays null and nothing is started later.
                    if (new CMail(ref moBaton).FrameMailStructure(oMailRequest, ref oDsMailList) == CEnumerator.ReturnCode.Success)
                    {
                        if (oDsMailList != null && oDsMailList.Tables.Count > 0 && oDsMailList.Tables[0].Rows.Count > 0)
                        {
                            CBaton oThreadBaton = new CUtility(ref moBaton).CopyBaton(moBaton);
                            CMail oMailThread = new CMail(ref oThreadBaton);
                            // The mail task is created here but started only after the commit
                            // below succeeds, and is not awaited. It uses a copied
                            // baton so that it shares no message state with this call.
                            oMailTask = new System.Threading.Tasks.Task(() =>
                            {
                                oMailThread.MailOperationsBulk(Wrench_Shared.CEnumerator.Mail.Operations.SendingMail, ref oDsMailList, true);
                                return;
                            });
                        }
                    }
                }
                #endregion
                // iDBTrans is cleared before Commit, so when the commit fails the finally block
                // sees no open transaction and attempts neither a second commit nor a rollback.
                if (iDBTrans == CEnumerator.ReturnCode.Success && blnResult)
                {
                    iDBTrans = CEnumerator.ReturnCode.None;
                    if (oDatabaseManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                    {
                        oTools.TransactionErrorLogger("Method Name : Reject time request" + "\t" + " Transaction Commit Failed", null);
                        return CEnumerator.ReturnCode.Failure;
                    }
                    else
                    {
                        iReturnCode = CEnumerator.ReturnCode.Success;
                        // The mail task starts only after a successful commit and is not awaited,
                        // so send errors do not affect the returned code.
                        if (oMailTask != null) oMailTask.Start();
                    }
                    
                }
                else if (iDBTrans == CEnumerator.ReturnCode.None)
                {
                    // Reached only when Begin returned None; the batch counts as Success and the
                    // mail starts without any commit.
                    iReturnCode = CEnumerator.ReturnCode.Success;
                    if (oMailTask != null) oMailTask.Start();
                }
                
            }
            catch (Exception oEx)
            {
                // Any exception is reported as message TIM 1 carrying the exception text. An
                // exception raised before the result is set to Success leaves it at Failure, so
                // the finally block rolls back an open transaction.
                List<string> loParams = new List<string>();
                loParams.Add(oEx.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIM, 1, loParams));
                return iReturnCode;
            }
            finally
            {
                // The exit diagnosis always runs. The finally block commits an open transaction on
                // Success and rolls it back otherwise; after the normal commit path iDBTrans is
                // already None, so neither branch acts.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                if (iReturnCode == CEnumerator.ReturnCode.Success)
                {
                    if (iDBTrans == CEnumerator.ReturnCode.Success)
                    {
                        iDBTrans = CEnumerator.ReturnCode.None;
                        if (oDatabaseManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : Reject TimeRequest" + "\t" + " Transaction Commit Failed", null);
                            iReturnCode = CEnumerator.ReturnCode.Failure;
                        }
                    }
                }
                else
                {
                    if (iDBTrans == CEnumerator.ReturnCode.Success)
                    {
                        iDBTrans = CEnumerator.ReturnCode.None;
                        if (oDatabaseManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : Reject TimeRequest" + "\t" + " Transaction Rollback Failed", null);
                            iReturnCode = CEnumerator.ReturnCode.Failure;
                        }
                    }
                }
                // Clears the local references once the transaction has been settled.
                oDiagnostics = null;
                oDatabaseManager = null;
                sParams = null;
                sParameters = null;
                oTools = null;
                oDr = null;
            }
            // Reached only when the try block finishes without returning, carrying the Success or
            // Failure decided by the commit branches and the finally block.
            return iReturnCode;
        }
    }
}
