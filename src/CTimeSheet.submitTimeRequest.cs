/*
 * Submits a batch of time requests for approval inside one database transaction, then emails the
 * approvers on a background task. The request IDs come from the SUBMIT_DTL table. The code loads
 * each request's user and order and the approvers for those users before the transaction opens.
 * For each request it reuses the workflow run linked to it, or creates one through RUN_ASSIGN,
 * then routes it through RUN_ROUTE to the approvers and runs a follow-up update. loTransactionCode
 * and loReturnCode together decide whether the try block or the finally block commits or rolls
 * back. The mail is queued after the commit step in the try block.
 */
using System;
using System.Data;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;


namespace PelvaNix
{
    public partial class CTimeSheet
    {

        public CEnumerator.ReturnCode submitTimeRequest(DataSet oDsInput)
        {
            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager loDBManager;
            // Stays Failed on every early return and on any exception thrown before the commit
            // step, so the finally block rolls back in those cases.
            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Failed;
            string lsSQL = string.Empty;
            DataRow loRow = null;
            DataSet loDs = null;
            CTools loTools = null;
            List<string> loParams;
            List<string> loMessageParams;
            CEnumerator.ReturnCode loReturnValue = CEnumerator.ReturnCode.Failed;
            // NoRecordsFound means no transaction is open for this method. The finally block
            // commits or rolls back only while this holds Success.
            CEnumerator.ReturnCode loTransactionCode = CEnumerator.ReturnCode.NoRecordsFound;
            string lsUserIDs;
            string lsApprover;
            loDBManager = new CDBManager(ref moBaton);
            string lsRequestIds = string.Empty;
            int liOtherInwardCode;
            bool lbReturn = true;
            DataSet loDsResult1;
            
            DataRow[] lrEmails;
            MailList MailAdvice;
            MailRequest MailRequest;
            // Base for the mail PROCESS_ID values; with three approvers the entries get 1, 2 and
            // 3.
            int liProcessId = 1;
            DataSet oDsMailDetails = null;
            // Every submitted request ID, attached as OBJECT_ID to each mail header.
            List<int> liRequestIds = new List<int>();
            // Distinct approver user IDs collected across all requests, so an approver shared by
            // two requests gets one mail entry.
            List<int> liApprovers = new List<int>();
            CWorkflow oWF = new CWorkflow(ref moBaton);
            int liRunId = -1;
            int liRoutingId = -1;
            int liRoutingSubId = -1;
            DataSet loInputData = null;
            int liStageId;
            int liStageTypeId = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                new CUtility(ref moBaton);
                loTools = new CTools(ref moBaton);

                // At least two tables are required before the detailed validation runs; a null or
                // one-table input fails with a validation message.
                if (oDsInput == null || oDsInput.Tables.Count <2)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 2, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ValidationFailure, null, CEnumerator.ReturnCode.Failed);
                    return loReturnCode;
                }
                if (this.ValidateSubmitTimeRequest(oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    return loReturnCode;
                }
                loDs = new DataSet();
                var lievents = new List<string>();

                // If SUBMIT_DTL has no rows, the query below is skipped and loDsResult2 stays
                // empty, so the method returns Failed at the else branch.
                var numberOfInwards = oDsInput.Tables["SUBMIT_DTL"].Rows.Count;
                lsRequestIds = string.Empty;
                // Builds the comma list passed to query 89; for REQUEST_ID rows 12 and 15 it
                // yields "12,15".
                lsRequestIds = string.Join(",", oDsInput.Tables["SUBMIT_DTL"].AsEnumerable().Select(x => x.Field<int>("REQUEST_ID")).ToList());
                liRequestIds = oDsInput.Tables["SUBMIT_DTL"].AsEnumerable().Select(x => x.Field<int>("REQUEST_ID")).ToList();
                DataSet loDsResult2 = new DataSet();
                if (numberOfInwards > 0)
                {
                    var loArgs2 = new List<string>();
                    loArgs2.Add(lsRequestIds);
                    lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 89, loArgs2);
                    loDsResult2 = loDBManager.GetData(lsSQL, false);
                }
                if (loDsResult2 != null && loDsResult2.Tables.Count > 0 && loDsResult2.Tables[0].Rows.Count > 0)
                {
                    // The USER_ID of every returned request row becomes the argument to query 90,
                    // whose rows are later filtered per request by USER_ID and ORDER_ID.
                    lsUserIDs = string.Join(",", loDsResult2.Tables[0].AsEnumerable().Select(x => x.Field<int>("USER_ID")).ToList());
                    loDsResult1 = new DataSet();
                    var loArgs1 = new List<string>();
                    loArgs1.Add(lsUserIDs);      
                    lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 90, loArgs1);
                    loDsResult1 = loDBManager.GetData(lsSQL, false);
                }
                else
                {
                    lbReturn = false;
                    return loReturnCode;
                }

                // The transaction begins only after both lookups. Returns above this line leave
                // loTransactionCode at NoRecordsFound, so the finally block neither commits nor
                // rolls back.
                loTransactionCode = loDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);

                if (loTransactionCode == CEnumerator.ReturnCode.Failed)
                    return CEnumerator.ReturnCode.Failed;


                if (loDsResult2 != null && loDsResult2.Tables.Count > 0 && loDsResult2.Tables[0].Rows.Count > 0)
                {
                    for (int arg = 0; arg < loDsResult2.Tables[0].Rows.Count; arg++)
                    {
                        // The workflow IDs are reset for each request so values from the previous
                        // request never leak into this one's RUN_ROUTE input; a run ID of 0 means
                        // no linked run yet.
                        int liExist = -1;
                        liRunId = 0;
                        liRoutingSubId = -1;
                        liRoutingId = -1;
                        liStageTypeId = -1;
                        // If REQUEST_ID does not parse, liOtherInwardCode becomes 0 and the
                        // request is processed with object ID 0.
                        int.TryParse(loDsResult2.Tables[0].Rows[arg]["REQUEST_ID"].ToString(), out liOtherInwardCode);


                        oWF.GetObjectLinkedWF(CEnumerator.Objects.TIMEREQUEST, liOtherInwardCode, ref liRunId,ref liExist);
                        // A request without a linked run gets a new run created and assigned to
                        // the current login at stage 1 before routing.
                        if (liRunId < 1)
                        {
                            loDs = new DataSet();
                            oWF.GetInputSchema(CEnumerator.Workflow.Operations.RUN_ASSIGN, ref loDs);


                            loRow = loDs.Tables["INPUT_MAIN"].NewRow();
                            loRow["PROCESS_ID"] = 1;
                            loRow["WF_ID"] = 1;
                            loRow["APPROVAL_OF_STAGE"] = 0;
                            loRow["OBJECT_ID"] = liOtherInwardCode;
                            loRow["OBJECT_TYPE"] = 98;
                            loRow["MAIL_REQUIRED"] = 0;
                            loRow["ROUTING_COMMENTS"] = "Create";
                            loDs.Tables["INPUT_MAIN"].Rows.Add(loRow);

                            loRow = loDs.Tables["INPUT_RESOURCES"].NewRow();
                            loRow["PROCESS_ID"] = 1;
                            loRow["LOGIN_NAME"] = moBaton.msLoginName;
                            loRow["STAGE_ID"] = 1;
                            loRow["RESOURCE_TYPE"] = 2;
                            loRow["EXTERNAL_OPERATION_ID"] = 1;

                            loDs.Tables["INPUT_RESOURCES"].Rows.Add(loRow);

                            loReturnValue = oWF.WFProcess(CEnumerator.Workflow.Operations.RUN_ASSIGN, ref loDs, true);

                            if (loReturnValue == CEnumerator.ReturnCode.Failed || loReturnValue == CEnumerator.ReturnCode.NoRecordsFound)
                            {
                                lbReturn = false;
                                return loReturnCode;
                            }

                            // An aborted operation is not treated as a failure: any queued
                            // messages are discarded and processing goes on with the results in
                            // loDs.
                            if (loReturnValue == CEnumerator.ReturnCode.OperationAborted)
                            {
                                if (this.moBaton.Messages.Count > 0)
                                    this.moBaton.Messages = new CMessages();
                            }

                            // RUN_ASSIGN writes the new RUN_ID and ROUTING_ID back into
                            // INPUT_MAIN. The routing sub ID of a fresh run starts at 1.
                            int.TryParse(loDs.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out liRunId);
                            int.TryParse(loDs.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out liRoutingId);
                            liRoutingSubId = 1;
                        }
                        else
                        {
                            // For an existing run, query 149 supplies its current run, routing,
                            // sub-routing and sent-to-stage values for this request, tagged TRQ
                            // and the current login. If it returns no rows, the reset values above
                            // are used.
                            loInputData = new DataSet();
                            var loArgs1 = new List<string>();
                            loArgs1.Add(liOtherInwardCode.ToString());
                            loArgs1.Add("TRQ");
                            loArgs1.Add(moBaton.msLoginName);
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.WFLOW, 149, loArgs1);
                            loInputData = loDBManager.GetData(lsSQL, false);
                            if (loInputData != null && loInputData.Tables.Count > 0 && loInputData.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(loInputData.Tables[0].Rows[0]["RUN_ID"].ToString(), out liRunId);
                                int.TryParse(loInputData.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out liRoutingId);
                                int.TryParse(loInputData.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out liRoutingSubId);
                                int.TryParse(loInputData.Tables[0].Rows[0]["SENT_TO_STAGE_ID"].ToString(), out liStageTypeId);                               
                            }
                        }
                       

                        loDs = new DataSet();
                        oWF.GetInputSchema(CEnumerator.Workflow.Operations.RUN_ROUTE, ref loDs);

                        loRow = loDs.Tables["INPUT_MAIN"].NewRow();
                        loRow["PROCESS_ID"] = 1;
                        loRow["RUN_ID"] = liRunId;
                        loRow["ROUTING_ID"] = liRoutingId;
                        loRow["ROUTING_SUB_ID"] = liRoutingSubId;                       

                        loDs.Tables["INPUT_MAIN"].Rows.Add(loRow);

                        loRow = loDs.Tables["INPUT_STAGES"].NewRow();
                        loRow["PROCESS_ID"] = 1;
                       
                        // A request last sent to stage type 2 is routed to stage 1; every other
                        // case, including a new run where liStageTypeId stays -1, goes to stage 2.
                        // liStageId carries the choice to each approver resource row.
                        if (liStageTypeId == 2)
                        {
                            liStageId = 1; //Approval of Reversion
                            loRow["STAGE_ID"] = 1; //Approval of Reversion
                        }
                        else
                        {
                            liStageId = 2;
                            loRow["STAGE_ID"] = 2;
                        }
                        loRow["APPROVAL_OF_STAGE"] = 0;                       
                        loRow["STAGE_TYPE"] = 4;
                        // Routing comments come, in order of preference, from the input row's
                        // non-null REMARKS, then the stored REMARKS when not empty, and otherwise
                        // "Submit". A DBNull stored value converts to an empty string and falls
                        // through to "Submit".
                        if(oDsInput.Tables["SUBMIT_DTL"].AsEnumerable().Where(x => x.Field<int>("REQUEST_ID") == liOtherInwardCode && x.Field<string>("REMARKS") !=null).ToList().Count >0)
                        {
                            loRow["ROUTING_COMMENTS"] = oDsInput.Tables["SUBMIT_DTL"].AsEnumerable().Where(x => x.Field<int>("REQUEST_ID") == liOtherInwardCode).Select(x => x.Field<string>("REMARKS")).FirstOrDefault();
                        }
                        else if (loDsResult2.Tables[0].Rows[arg]["REMARKS"] != null && loDsResult2.Tables[0].Rows[arg]["REMARKS"].ToString().Length > 0)
                        {
                            loRow["ROUTING_COMMENTS"] = loDsResult2.Tables[0].Rows[arg]["REMARKS"].ToString();
                        }
                        else
                        {
                            loRow["ROUTING_COMMENTS"] = "Submit";
                        }
                        loDs.Tables["INPUT_STAGES"].Rows.Add(loRow);

                        // If the approver lookup returned no rows, the submission fails and the
                        // transaction is rolled back.
                        if (loDsResult1 != null && loDsResult1.Tables.Count > 0 && loDsResult1.Tables[0].Rows.Count > 0)
                        {
                             
                            // Picks the approvers matching this request's user and order; for
                            // USER_ID 7 and ORDER_ID 3 the filter is "USER_ID=7 AND ORDER_ID=3".
                            // When nothing matches, approvers with ORDER_ID at or below 0 for that
                            // user are used instead.
                            lrEmails = loDsResult1.Tables[0].Select("USER_ID=" + loDsResult2.Tables[0].Rows[arg]["USER_ID"].ToString() + " AND ORDER_ID=" + loDsResult2.Tables[0].Rows[arg]["ORDER_ID"].ToString());
                            if(lrEmails.Length ==0)
                            {
                                lrEmails = loDsResult1.Tables[0].Select("USER_ID=" + loDsResult2.Tables[0].Rows[arg]["USER_ID"].ToString() + " AND ORDER_ID<=0");
                            }
                            // Each matching approver becomes one resource on the chosen stage. If
                            // neither filter matches, RUN_ROUTE is still called with no approver
                            // resources.
                            for (int llEmails = 0; llEmails < lrEmails.Count(); llEmails++)
                            {
                                lsApprover = lrEmails[llEmails]["APPROVER"].ToString();

                                loRow = loDs.Tables["INPUT_RESOURCES"].NewRow();
                                loRow["PROCESS_ID"] = 1;
                                loRow["LOGIN_NAME"] = lsApprover;
                                loRow["STAGE_ID"] = liStageId;
                            
                                    loRow["EXTERNAL_OPERATION_ID"] = 2;                               

                                loRow["RESOURCE_TYPE"] = 2;
                              
                                loDs.Tables["INPUT_RESOURCES"].Rows.Add(loRow);
                                // Adds the approver to the mail list the first time only, so the
                                // same person across several requests is counted once.
                                if (!liApprovers.Contains(Convert.ToInt32(lrEmails[llEmails]["APPROVER_USER_ID"].ToString())))
                                {
                                    liApprovers.Add(Convert.ToInt32(lrEmails[llEmails]["APPROVER_USER_ID"]));
                                }
                            }
                            loReturnValue = oWF.WFProcess(CEnumerator.Workflow.Operations.RUN_ROUTE, ref loDs, true);

                            if (loReturnValue == CEnumerator.ReturnCode.Failed || loReturnValue == CEnumerator.ReturnCode.NoRecordsFound)
                            {
                                lbReturn = false;
                                return loReturnCode;
                            }

                            if (loReturnValue == CEnumerator.ReturnCode.OperationAborted)
                            {
                                if (this.moBaton.Messages.Count > 0)
                                    this.moBaton.Messages = new CMessages();
                            }

                            // Query 1010 runs inside the same transaction with the request ID and
                            // the value 2. If it does not return Success, the method returns
                            // Failed and the finally block rolls back.
                            loParams = new List<string>();

                            loParams.Add(liOtherInwardCode.ToString());
                            loParams.Add((2).ToString());

                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 1010, loParams);

                            if (loDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Success)
                            {
                                lbReturn = false;
                                return loReturnCode;
                            }

                        }
                        else
                        {
                            // Reached when the approver lookup produced no rows, which fails the
                            // whole batch, including requests already routed in this transaction.
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 3, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ValidationFailure, null, CEnumerator.ReturnCode.Failed);
                            lbReturn = false;
                            return loReturnCode;
                        }

                   }
                }
                                   
                MailRequest = new MailRequest();
                MailRequest.mailList = new List<MailList>();
                oDsMailDetails = new DataSet();
                // Builds one mail entry per distinct approver. Each entry carries every submitted
                // request ID and a single internal recipient.
                for (int liInt = 0; liInt < liApprovers.Count(); liInt++)
                {                  
                    MailAdvice = new MailList();
                    MailAdvice.PROCESS_ID = liProcessId + liInt;
                    MailAdvice.mailHeader = new MailHeader();
                    MailAdvice.mailHeader.OBJECT_ID = liRequestIds;
                    MailAdvice.mailHeader.OPERATION_ID = (int)CEnumerator.Mail.MailOperations.ReversionMail;
                    MailAdvice.mailHeader.SUB_OPERATION_ID = (int)CEnumerator.Mail.MailOperations.SubmitAdvice;
                    MailAdvice.mailHeader.EXT_MAIL_TYPE = 1;
                    MailAdvice.mailHeader.CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.SimpleHTML;
                    MailAdvice.mailInternalUsers = new List<MailInternalUser>();
                    MailAdvice.mailInternalUsers.Add(new MailInternalUser
                    {
                        USER_ID = liApprovers[liInt],
                        MAIL_MODE = 0
                    });

                    MailRequest.mailList.Add(MailAdvice);
                }

                // The commit happens before the mail task is queued, so approvers are emailed
                // only for saved work. Resetting loTransactionCode to NoRecordsFound before
                // committing stops the finally block from committing or rolling back a second
                // time.
                if (loTransactionCode == CEnumerator.ReturnCode.Success && lbReturn)
                {
                    loTransactionCode = CEnumerator.ReturnCode.NoRecordsFound;
                    if (loDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                    {
                        loTools.TransactionErrorLogger("Method Name : Submit time request" + "\t" + " Transaction Commit Failed", null);
                        return CEnumerator.ReturnCode.Failed;
                    }
                    loReturnCode = CEnumerator.ReturnCode.Success;
                }
                else if (loTransactionCode == CEnumerator.ReturnCode.NoRecordsFound)
                {
                    loReturnCode = CEnumerator.ReturnCode.Success;
                }

                // MailRequest is always set by this point, so the lbReturn check decides whether
                // mail is framed. A commit failure returns before reaching here, so no mail is
                // sent for unsaved work.
                if (MailRequest != null && lbReturn)
                {
                    if (new CMail(ref moBaton).FrameMailStructure(MailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.Success)
                    {
                        if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                        {
                            // The background task works from the baton returned by CopyBaton
                            // rather than moBaton. Because the task is not awaited, mail errors
                            // never change this method's return code or reach the catch block.
                            var loMailThreadBton = new CUtility(ref moBaton).CopyBaton(moBaton);
                            var oMailThread = new CMail(ref loMailThreadBton);
                            Task.Factory.StartNew(() =>
                            {
                                oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.SendMail, ref oDsMailDetails, true);

                            });

                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // The exception text becomes a validation message. loReturnCode keeps its current
                // value, so an exception before the commit step leads to a rollback in finally,
                // while one after it leaves Success.
                loMessageParams = new List<string>();
                loMessageParams.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 1, loMessageParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ValidationFailure, null, CEnumerator.ReturnCode.Failed);
            }
            finally
            {
                // After a commit in the try block, loTransactionCode is already NoRecordsFound, so
                // both branches below are skipped. They act only when a transaction is still open.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                if (loReturnCode == CEnumerator.ReturnCode.Success)
                {
                    if (loTransactionCode == CEnumerator.ReturnCode.Success)
                    {
                        loTransactionCode = CEnumerator.ReturnCode.NoRecordsFound;
                        if (loDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            loTools.TransactionErrorLogger("Method Name : Submit TimeRequest" + "\t" + " Transaction Commit Failed", null);
                            loReturnCode = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }
                else
                {
                    // Rolls back any open transaction on every failed path, including early
                    // returns inside the routing loop. A failed rollback is logged and the result
                    // stays Failed.
                    if (loTransactionCode == CEnumerator.ReturnCode.Success)
                    {
                        loTransactionCode = CEnumerator.ReturnCode.NoRecordsFound;
                        if (loDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Success)
                        {
                            loTools.TransactionErrorLogger("Method Name : Submit TimeRequest" + "\t" + " Transaction Rollback Failed", null);
                            loReturnCode = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }
                // Clears the local references once the transaction has been settled.
                oDiag = null;
                loDBManager = null;
                loParams = null;
                loMessageParams = null;
                loTools = null;
                loRow = null;
                loDs = null;
            }
            

            // Success after a commit, or after no transaction was begun, otherwise Failed.
            return loReturnCode ;
        }
    }
}
