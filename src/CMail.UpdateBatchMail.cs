/*
 * Combines a batch of pending approval mails into one mailbox entry. The subject prefix is read
 * first, then the first mail's operation picks a branch: workflow-style operations take subject
 * and message from the request, from stage-condition templates run through MessageInterpreter, or
 * from FrameMailStructure, while attendance mails are framed for the batch's distinct team leads.
 * Both branches then reload the batch's action rows to get the object type, operation, priority
 * and sub-operation stored with the mail. When subject and message are both non-empty, a mail-id
 * footer is added and one ExecuteSQL call writes the mailbox row, the batch link, the action row
 * and the pending-flag update. The shared baton moBaton carries the login, server id, time zone
 * and the error messages that callers read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Wrench_DataContract.Mail;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.CFunction;
using static Wrench_Shared.CEnumerator.CAttribute;
using static Wrench_Shared.CEnumerator.Document;
using static Wrench_Shared.CEnumerator.EMail;
using static Wrench_Shared.CEnumerator.Collection;
using static Wrench_Shared.CEnumerator.Mail;
using static Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Shared.CEnumerator.SMS;
using static Wrench_Shared.CEnumerator.CommandLine;
using static Wrench_Shared.CEnumerator.Admin;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.LogMail;
using static Wrench_Shared.CEnumerator.OperationMethod;
using static Wrench_Shared.CEnumerator.Universal;
using static Wrench_Shared.CEnumerator.LDAP;
using static Wrench_Shared.CEnumerator.LWorkflow;
using FileOperation = Wrench_Shared.CEnumerator.Document.FileOperation;
using ExtMailType = Wrench_Shared.CEnumerator.Mail.ExtMailType;
using MailContentType = Wrench_Shared.CEnumerator.Mail.MailContentType;
using MailRequest = Wrench_DataContract.Mail.MailRequest;
using MailMessage = Wrench_Shared.CEnumerator.MailMessage;
using DataTypes = Wrench_Shared.CEnumerator.DBManager.DataTypes;

namespace PelvaNix
{
    // *	Step		: CMail
    // *	Created		: 18-May-2015
    // *	Description	: Sends Mail to users

    public partial class CMail
    {

        /// <summary>
        /// Builds one combined notification for a batch of pending approval mails and stores it in
        /// the mailbox. Subject and body come from the request, from workflow stage templates, or
        /// from FrameMailStructure. Returns Successful only when the mailbox row and batch updates
        /// are all written; every other exit, including a caught exception, returns Failure.
        /// </summary>
        private ReturnCode UpdateBatchMail(UpdateBatchMail updateBatchMail)
        {
            // Created before the try block so the finally block can log AppEnd on every exit,
            // including the null-request return.
            CDiagnostics l_oDiag = new CDiagnostics(ref moBaton);
            // Assigned only after the null-request check. Every query and the final write go
            // through this one instance.
            CDBManager l_oCDBManager;
            // Created twice further down: once for the Atom server id and once for the DATE_SENT
            // timestamp.
            CTools loTool = null;
            // Starts at Failure. Only the branch after a successful ExecuteSQL sets Successful, so
            // every other return gives Failure.
            ReturnCode lreDataSearch = ReturnCode.Failure;
            List<string> lstrQuery, lstrParm;
            List<int> iMailIds = new List<int>();
            // Receives one item's approve/reject button markup from
            // GetMailSendApproveRejectButton. It is cleared before each item so markup from one
            // item does not carry over to the next.
            string lsMailAttach = string.Empty;
            // Reused for unrelated data: the subject prefix, the operation lookup, the stage
            // templates, and then the parameter sets for the mailbox row and the status update.
            DataSet ldsPreference = null;
            // Empty unless the prefix query returns a non-null SUBJECT_PREFIX. It is placed in
            // front of the stored subject.
            string lsPrefix = string.Empty;
            // lsMail is the subject and lsMessage the body. Each branch of the operation switch
            // must leave both non-empty, or nothing is written.
            string lsMail = string.Empty, lsMessage = string.Empty;
            CCryptography oCryptography = null;
            // Holds the encrypted mail id used for the batch link.
            string lsEncString = string.Empty;
            // Table 0 holds the batch's action rows and table 1 its item rows. The dataset is
            // replaced several times, and later steps read whichever version is current.
            DataSet ldsTapStages = new DataSet();
            // Both URLs are filled by GetAtomURL. Only the Atom URL is checked before adding the
            // approve-all buttons.
            string lsServerURL = string.Empty;
            string lsAtomeServerURL = string.Empty;
            // The -1 values mark "not read". Note that int.TryParse sets its out value to 0 when
            // parsing fails, so a read that fails leaves 0, not -1.
            int iStageId = -1, iObjectId = -1, iObjectType = -1, iBatchOperationId = -1, iOpId = -1, iPriority = -1;
            // The batch mail id from the request. It becomes MAIL_ID of the mailbox row, goes into
            // the footer, and is the value encrypted for the batch link.
            int iMailId = -1;
            List<string> lstrSql = null;
            // Sub-operation of the first mail. It chooses which id column builds the framing
            // request and decides which extra data goes into it.
            int iSubOpId = -1;
            DataSet ldsTeamLeads = null;
            // Team lead ids are read as long and converted to int when placed in the framing
            // request.
            List<long> lTeamLeadIds = new List<long>();
            // Starts at 0 rather than -1 and is passed to the stage-condition query as the
            // response value.
            int iResponseId = 0;
            // Used only to register the send-failure follow-up for the new mail id.
            CUtility loScheduleUtility = new CUtility(ref moBaton);

            try
            {
                // Logged before the null check, so a null request still produces both AppStart and
                // AppEnd entries.
                l_oDiag.WrenchDiagnosis(DiagnosisTrigger.AppStart);

                if (updateBatchMail == null)
                {
                    // A null request adds the invalid-request message and returns Failure before
                    // any database access.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Mail, (int)MailMessage.InvalidRequestObject));
                    return lreDataSearch;
                }
                // Provides the message-interpreter schema, MessageInterpreter itself and
                // GetAtomURL.
                CUtility loCUtility = new CUtility(ref moBaton);
                l_oCDBManager = new CDBManager(ref moBaton);
                oCryptography = new CCryptography(ref moBaton);

                // This empty DataSet is replaced straight away by the GetData result.
                ldsPreference = new DataSet();
                // Assumes the prefix query always returns at least one row. A null SUBJECT_PREFIX
                // leaves the prefix empty.
                ldsPreference = l_oCDBManager.GetData(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.GetSubjectPrefix), false);
                if (ldsPreference.Tables[0].Rows[0]["SUBJECT_PREFIX"] != DBNull.Value)
                {
                    lsPrefix = ldsPreference.Tables[0].Rows[0]["SUBJECT_PREFIX"].ToString();
                }

                // A fresh list; the final mailbox statements are appended to whatever lstrSql
                // holds when the write step is reached.
                lstrSql = new List<string>();
                // TryParse leaves iMailId at 0 when the batch id does not parse. The identifier
                // placeholder at the button step is then not replaced, because it needs iMailId >
                // 0.
                int.TryParse(updateBatchMail.batchMailId.ToString(), out iMailId);
                iMailIds = updateBatchMail.mailIds;

                ldsPreference = new DataSet();
                lstrQuery = new List<string>();
                lstrParm = new List<string>();
                // Joining a single element yields just that id, so the operation and sub-operation
                // are taken from the first mail only. The whole batch is treated as that
                // operation.
                lstrParm.Add(string.Join(",", updateBatchMail.mailIds[0]));
                // OPERATION_ID and SUB_OPERATION_ID are the only columns read from this result.
                lstrQuery.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.GetOperationId, lstrParm), "OPERATION_ID,SUB_OPERATION_ID"));

                // The result is read only when it has a table with at least one row. Otherwise
                // both ids keep their -1 start values.
                ldsPreference = l_oCDBManager.GetData(lstrQuery, false);
                if (ldsPreference != null && ldsPreference.Tables.Count > 0 && ldsPreference.Tables[0].Rows.Count > 0)
                {
                    // A value that does not parse sets iOpId to 0 rather than leaving -1.
                    int.TryParse(ldsPreference.Tables[0].Rows[0]["OPERATION_ID"].ToString(), out iOpId);
                    int.TryParse(ldsPreference.Tables[0].Rows[0]["SUB_OPERATION_ID"].ToString(), out iSubOpId);
                }

                // If no operation row was found, iOpId stays -1, matches no case, and the method
                // falls through to Failure below.
                switch ((MailOperationList)iOpId)
                {
                    // All of these operations share the workflow path below. Only Attendance has
                    // its own branch.
                    case MailOperationList.DataView:
                    case MailOperationList.ReportView:
                    case MailOperationList.LeaveCalendar:
                    case MailOperationList.RecruitFunnel:
                    case MailOperationList.WorkFlowListOwner:
                    case MailOperationList.WorkFlowList:
                    case MailOperationList.Info:
                    case MailOperationList.RepSvrReceive:
                    case MailOperationList.ForgotPassword:
                    case MailOperationList.LicensePurchase:
                        // Request text is used only when both subject and message are supplied. If
                        // either one is missing, both are rebuilt from templates or framing.
                        if (!string.IsNullOrEmpty(updateBatchMail.subject) && !string.IsNullOrEmpty(updateBatchMail.message))
                        {
                            // The request subject is stored as given, apart from the subject
                            // prefix added at write time.
                            lsMail = updateBatchMail.subject;
                            lsMessage = updateBatchMail.message;
                        }
                        else
                        {
                            // iMailTap comes from OPERATION_ID, iRaisedById from MAIL_OPERATION_ID
                            // and iSubTap from SUB_OPERATION_ID, all taken from the first action
                            // row.
                            int iMailTap = -1, iRaisedById = -1, iSubTap = -1;
                            int iPrevStageId = -1, iNextStageId = -1, iWorkFlowTeamId = -1;
                            // Reused further down to hold MESSAGE_FILE_ID when the comment text is
                            // looked up.
                            int iFinalStageFlag = -1;
                            int iResponseStageId = -1;

                            // Filled only on the template path and passed by reference to
                            // MessageInterpreter, which writes the interpreted texts back into it.
                            string[] strParam = new string[2];

                            DataSet ldsSchema;
                            DataRow drForm;
                            // Both flags start false. Mails that skip the template block, such as
                            // reassign, reminder, SMS, replication and licence mails, therefore
                            // reach FrameMailStructure through the !lboolMail test.
                            bool lboolSubject = false, lboolMail = false;

                            lstrSql = new List<string>();
                            lstrParm = new List<string>();
                            // All ids of the batch are joined with commas. For ids 5, 8 and 9 the
                            // parameter is "5,8,9".
                            lstrParm.Add(string.Join(",", updateBatchMail.mailIds));
                            lstrSql.Add(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.GetWFMailAction, lstrParm));
                            lstrSql.Add(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.GetWFMailActionItems, lstrParm));
                            ldsTapStages = new DataSet();
                            // The two queries give two tables: action rows from GetWFMailAction in
                            // table 0 and item rows from GetWFMailActionItems in table 1.
                            ldsTapStages = l_oCDBManager.GetData(lstrSql, false);


                            // With no action row the template and framing block is skipped. The
                            // subject and message stay empty, and the method ends with Failure
                            // after the reload below.
                            if (ldsTapStages != null && ldsTapStages.Tables.Count > 0 && ldsTapStages.Tables[0].Rows.Count > 0)
                            {
                                // These three values come from the first action row only, so the
                                // whole batch is treated like that row.
                                int.TryParse(ldsTapStages.Tables[0].Rows[0]["OPERATION_ID"].ToString(), out iMailTap);
                                int.TryParse(ldsTapStages.Tables[0].Rows[0]["MAIL_OPERATION_ID"].ToString(), out iRaisedById);
                                int.TryParse(ldsTapStages.Tables[0].Rows[0]["SUB_OPERATION_ID"].ToString(), out iSubTap);

                                // Approve, reject and withdraw sub-operations reload pending rows
                                // from the workflow mail queries. Reassign variants use the plain
                                // pending queries. Any other value keeps the action and item
                                // tables already loaded.
                                switch (iSubTap)
                                {
                                    // These sub-operations replace ldsTapStages with pending
                                    // workflow mail rows in table 0 and pending actions in table
                                    // 1. The stage reads, the object loop and the id lists below
                                    // then use that data.
                                    case (int)WorkflowMailSubOperation.PrimaryApprove:
                                    case (int)WorkflowMailSubOperation.PrimaryReject:
                                    case (int)WorkflowMailSubOperation.SecondaryApprove:
                                    case (int)WorkflowMailSubOperation.SecondaryReject:
                                    case (int)WorkflowMailSubOperation.FinalApprove:
                                    case (int)WorkflowMailSubOperation.FinalReject:
                                    case (int)WorkflowMailSubOperation.Withdraw:

                                        lstrSql = new List<string>();
                                        lstrParm = new List<string>();
                                        lstrParm.Add(string.Join(",", updateBatchMail.mailIds));
                                        lstrSql.Add(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.GetPendingWFMail, lstrParm));
                                        lstrSql.Add(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.GetPendingWFMailAction, lstrParm));
                                        ldsTapStages = new DataSet();
                                        ldsTapStages = l_oCDBManager.GetData(lstrSql, false);

                                        break;

                                    // Reassign variants reload from the plain pending-mail
                                    // queries. The same table layout is expected afterwards.
                                    case (int)WorkflowMailSubOperation.Reassign:
                                    case (int)WorkflowMailSubOperation.ReassignApprove:
                                    case (int)WorkflowMailSubOperation.ReassignReject:
                                    case (int)WorkflowMailSubOperation.ReassignOwner:
                                    case (int)WorkflowMailSubOperation.ReassignOwnerApprove:
                                    case (int)WorkflowMailSubOperation.ReassignOwnerReject:

                                        lstrSql = new List<string>();
                                        lstrParm = new List<string>();
                                        lstrParm.Add(string.Join(",", updateBatchMail.mailIds));
                                        lstrSql.Add(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.GetPendingMail, lstrParm));
                                        lstrSql.Add(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.GetPendingMailAction, lstrParm));
                                        ldsTapStages = new DataSet();
                                        ldsTapStages = l_oCDBManager.GetData(lstrSql, false);
                                        break;
                                }

                                // These fields are read from the first row of whichever dataset
                                // the switch left in place, so that dataset must have at least one
                                // row in table 0.
                                int.TryParse(ldsTapStages.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                                int.TryParse(ldsTapStages.Tables[0].Rows[0]["PRIORITY"].ToString(), out iPriority);
                                int.TryParse(ldsTapStages.Tables[0].Rows[0]["SOURCE_STAGE_ID"].ToString(), out iPrevStageId);
                                int.TryParse(ldsTapStages.Tables[0].Rows[0]["DESTINATION_STAGE_ID"].ToString(), out iNextStageId);
                                int.TryParse(ldsTapStages.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iWorkFlowTeamId);
                                int.TryParse(ldsTapStages.Tables[0].Rows[0]["RESPONSE"].ToString(), out iResponseId);

                                // Stage templates apply only to approval-type mails.
                                // Forgot-password, list, info, SMS, replication, licence and
                                // reassign mails skip straight to the framing check below.
                                if (iRaisedById != (int)MailOperationList.ForgotPassword && iRaisedById != (int)MailOperationList.WorkFlowList &&
                                    iSubTap != (int)WorkflowMailSubOperation.Reminder && iRaisedById != (int)MailOperationList.WorkFlowListOwner &&
                                    iRaisedById != (int)MailOperationList.Info && iSubTap != (int)WorkflowMailSubOperation.SMS &&
                                    iSubTap != (int)WorkflowMailSubOperation.RepSvrSend && iSubTap != (int)WorkflowMailSubOperation.RepSvrReceive &&
                                    iSubTap != (int)WorkflowMailSubOperation.SMSReminder && iSubTap != (int)WorkflowMailSubOperation.RepSvrSendReminder &&
                                    iSubTap != (int)WorkflowMailSubOperation.LicensePurchase &&
                                    iSubTap != (int)WorkflowMailSubOperation.Reassign && iSubTap != (int)WorkflowMailSubOperation.ReassignApprove &&
                                    iSubTap != (int)WorkflowMailSubOperation.ReassignReject && iSubTap != (int)WorkflowMailSubOperation.ReassignOwner &&
                                    iSubTap != (int)WorkflowMailSubOperation.ReassignOwnerApprove && iSubTap != (int)WorkflowMailSubOperation.ReassignOwnerReject)
                                {
                                    // Fresh lists, so the stage queries do not carry the earlier
                                    // action queries.
                                    lstrParm = new List<string>();
                                    lstrSql = new List<string>();
                                    // By default the response stage is the stage the item came
                                    // from.
                                    iResponseStageId = iPrevStageId;
                                    // For a personal team there is no response stage (-1). An item
                                    // moving to the owner stage from a real prior stage is looked
                                    // up as destination stage 2.
                                    if (iWorkFlowTeamId == (int)MailWFTeam.Personal)
                                    {
                                        if (iNextStageId == (int)WorkflowStage.Owner && iPrevStageId > 0)
                                        {
                                            // Only the destination stage is changed here. The
                                            // prior stage keeps its value and is still used in the
                                            // fallback query condition.
                                            iNextStageId = 2;
                                        }
                                        iResponseStageId = -1;
                                    }

                                    // Parameter order matters to GetStageCondition: team id,
                                    // matched stage, comparison operator, destination stage,
                                    // object type, the constant 1, then the response id.
                                    lstrParm = new List<string>();
                                    // A missing or negative team id is sent to the query as 0.
                                    lstrParm.Add((iWorkFlowTeamId < 0 ? 0 : iWorkFlowTeamId).ToString());
                                    // Short-circuit mails match templates on the destination stage
                                    // rather than the response stage.
                                    if (iMailTap == (int)WorkflowMailSubOperation.ShortCircuit)
                                    {
                                        lstrParm.Add(iNextStageId.ToString());
                                    }
                                    else
                                        lstrParm.Add((iResponseStageId <= 0 ? -1 : iResponseStageId).ToString());
                                    // With no destination stage the condition becomes "<>" so that
                                    // any destination matches; otherwise it must equal
                                    // iNextStageId.
                                    lstrParm.Add((iNextStageId <= 0 ? "<>" : "=").ToString());
                                    lstrParm.Add(iNextStageId.ToString());
                                    lstrParm.Add(iObjectType.ToString());
                                    // A fixed value sent in the same position in both stage
                                    // queries.
                                    lstrParm.Add((1).ToString());
                                    // The response id still holds the value read from the mail, or
                                    // 0 if it was never read.
                                    lstrParm.Add(iResponseId.ToString());
                                    lstrSql.Add(CSQLManager.GetSQL(Modules.Workflow, (int)WorkflowSqls.GetStageCondition, lstrParm));

                                    // Personal teams get a second query, table 1, that is used as
                                    // a fallback template when table 0 holds no bulk text.
                                    if (iWorkFlowTeamId == (int)MailWFTeam.Personal)
                                    {
                                        // The second query is added only when there is a prior
                                        // stage or a destination above 1. With prior stage 0 and
                                        // destination 1, only table 0 comes back and the fallback
                                        // finds nothing.
                                        if (iPrevStageId > 0 || iNextStageId > 1)
                                        {
                                            lstrParm = new List<string>();
                                            // Inside this branch the team id is the Personal
                                            // value, so it is sent without the negative check used
                                            // for the first query.
                                            lstrParm.Add(iWorkFlowTeamId.ToString());
                                            if (iMailTap == (int)WorkflowMailSubOperation.ShortCircuit)
                                            {
                                                lstrParm.Add(iNextStageId.ToString());
                                            }
                                            else
                                                lstrParm.Add(iResponseStageId.ToString());
                                            // The operator and destination are fixed, so this
                                            // query always looks for destination 2, the same value
                                            // the owner mapping above assigns.
                                            lstrParm.Add("=");
                                            lstrParm.Add("2");
                                            // Unlike GetStageCondition, this query gets no
                                            // response id parameter.
                                            lstrParm.Add(iObjectType.ToString());
                                            lstrParm.Add((1).ToString());
                                            lstrSql.Add(CSQLManager.GetSQL(Modules.Workflow, (int)WorkflowSqls.GetStageConditions, lstrParm));
                                        }
                                    }

                                    ldsPreference = new DataSet();
                                    // Result tables follow the query order: table 0 for
                                    // GetStageCondition, and table 1 for GetStageConditions when
                                    // it was added.
                                    ldsPreference = l_oCDBManager.GetData(lstrSql, false);

                                    if (ldsPreference != null && ldsPreference.Tables.Count > 0)
                                    {
                                        // Tracks only whether table 0 supplied a template, which
                                        // decides whether the personal fallback is tried.
                                        bool lboolBulkFound = false;
                                        if (ldsPreference.Tables[0].Rows.Count > 0)
                                        {
                                            // A template counts as found when either the bulk
                                            // subject or the bulk message is non-empty. Its stage
                                            // and response ids then replace the ones read from the
                                            // mail.
                                            if (ldsPreference.Tables[0].Rows[0]["SUBJECT_BULK"].ToString().Length > 0 || ldsPreference.Tables[0].Rows[0]["MESSAGE_BULK"].ToString().Length > 0)
                                            {
                                                // The template's stage and response ids overwrite
                                                // the mail's values, so INPUT_MAIN and the later
                                                // DESTINATION_STAGE_ID entry use the template's
                                                // transition.
                                                int.TryParse(ldsPreference.Tables[0].Rows[0]["SOURCE_STAGE_ID"].ToString(), out iPrevStageId);
                                                int.TryParse(ldsPreference.Tables[0].Rows[0]["DESTINATION_STAGE_ID"].ToString(), out iNextStageId);
                                                int.TryParse(ldsPreference.Tables[0].Rows[0]["RESPONSE"].ToString(), out iResponseId);
                                                // Either text may still be empty here, because only
                                                // one of the two had to be non-empty for the
                                                // template to count as found.
                                                lsMail = ldsPreference.Tables[0].Rows[0]["SUBJECT_BULK"].ToString();
                                                lsMessage = ldsPreference.Tables[0].Rows[0]["MESSAGE_BULK"].ToString();
                                                // Both template branches replace the same literal
                                                // placeholder, so text from either table reaches the
                                                // interpreter in the same form.
                                                lsMessage = lsMessage.Replace("<<For your Action/Information>>", "@#$NCS$#@");
                                                lboolBulkFound = true;
                                            }
                                        }
                                        // The fallback template is tried only for personal teams,
                                        // and only when table 0 gave no bulk text.
                                        if (!lboolBulkFound && iWorkFlowTeamId == (int)MailWFTeam.Personal)
                                        {
                                            // Table 1 exists only when the second query was added,
                                            // which is why the table count is checked first.
                                            if (ldsPreference.Tables.Count > 1 && ldsPreference.Tables[1].Rows.Count > 0)
                                            {
                                                int.TryParse(ldsPreference.Tables[1].Rows[0]["SOURCE_STAGE_ID"].ToString(), out iPrevStageId);
                                                int.TryParse(ldsPreference.Tables[1].Rows[0]["DESTINATION_STAGE_ID"].ToString(), out iNextStageId);
                                                int.TryParse(ldsPreference.Tables[1].Rows[0]["RESPONSE"].ToString(), out iResponseId);
                                                // The fallback overwrites both texts and the three
                                                // ids in the same way as the primary template.
                                                lsMessage = ldsPreference.Tables[1].Rows[0]["MESSAGE_BULK"].ToString();
                                                lsMail = ldsPreference.Tables[1].Rows[0]["SUBJECT_BULK"].ToString();
                                                lsMessage = lsMessage.Replace("<<For your Action/Information>>", "@#$NCS$#@");
                                            }
                                        }
                                        // The two flags record whether the templates produced
                                        // text. If either is false, the framing step below
                                        // replaces both subject and message.
                                        if (!string.IsNullOrWhiteSpace(lsMail))
                                        {
                                            // A whitespace-only subject counts as missing, like an
                                            // empty one. The slot then gets an empty string and
                                            // lboolSubject becomes false, which later forces
                                            // framing.
                                            strParam[0] = lsMail;
                                            lboolSubject = true;
                                        }
                                        else
                                        {
                                            strParam[0] = string.Empty;
                                            lboolSubject = false;
                                        }
                                        if (!string.IsNullOrWhiteSpace(lsMessage))
                                        {
                                            // The same whitespace rule applies to the message.
                                            // Interpretation still runs on empty slots, but
                                            // framing then replaces both texts.
                                            strParam[1] = lsMessage;
                                            lboolMail = true;
                                        }
                                        else
                                        {
                                            strParam[1] = string.Empty;
                                            lboolMail = false;
                                        }

                                        //Process Request
                                        ldsSchema = loCUtility.GetSchemaMessageInterpreter();
                                        // The interpreter reads one INPUT_MAIN row describing the
                                        // stage transition and one INPUT_OBJECTS row per object,
                                        // all under process id 1.
                                        drForm = ldsSchema.Tables["INPUT_MAIN"].NewRow();
                                        // INPUT_MAIN gets exactly one row, holding the stage
                                        // transition after any template overwrite.
                                        drForm["PROCESS_ID"] = 1;
                                        drForm["OBJECT_TYPE"] = iObjectType;
                                        drForm["WF_TEAM_ID"] = iWorkFlowTeamId;
                                        // These are the template's stages when a template was
                                        // found, otherwise the values read from the mail rows.
                                        drForm["SOURCE_STAGE_ID"] = iPrevStageId;
                                        drForm["DESTINATION_STAGE_ID"] = iNextStageId;
                                        drForm["RESPONSE"] = iResponseId;
                                        ldsSchema.Tables["INPUT_MAIN"].Rows.Add(drForm);

                                        // Objects already present in INPUT_OBJECTS are skipped, so
                                        // an object that appears in several item rows is added
                                        // only once. OBJECT_ID is placed directly into the Select
                                        // filter text.
                                        for (int i = 0; i < ldsTapStages.Tables[1].Rows.Count; i++)
                                        {
                                                // Because || stops at the first true test, Select
                                                // runs only when the schema exists and its first
                                                // table has rows. Otherwise the object is added
                                                // without the duplicate check.
                                                if (ldsSchema == null || 
                                                    ldsSchema.Tables[0].Rows.Count <= 0 ||
                                                        ldsSchema.Tables["INPUT_OBJECTS"].Select("OBJECT_ID=" +
                                                        ldsTapStages.Tables[1].Rows[i]["OBJECT_ID"].ToString()).Count() <= 0)
                                                {
                                                    drForm = ldsSchema.Tables["INPUT_OBJECTS"].NewRow();
                                                    drForm["PROCESS_ID"] = 1;
                                                    // OBJECT_ID and the routing ids are copied as raw
                                                    // column values, so a DBNull in the item row is
                                                    // copied as DBNull.
                                                    drForm["OBJECT_ID"] = ldsTapStages.Tables[1].Rows[i]["OBJECT_ID"];
                                                    drForm["ROUTING_ID"] = ldsTapStages.Tables[1].Rows[i]["ROUTING_ID"];
                                                    drForm["ROUTING_SUB_ID"] = ldsTapStages.Tables[1].Rows[i]["ROUTING_SUB_ID"];
                                                    ldsSchema.Tables["INPUT_OBJECTS"].Rows.Add(drForm);
                                                }
                                        }
                                        // Rows are committed before the interpreter gets the
                                        // schema, so it sees them as unchanged rows.
                                        ldsSchema.AcceptChanges();
                                        // The interpreter fills placeholders in strParam in place.
                                        // Index 0 is the subject and index 1 is the message.
                                        loCUtility.MessageInterpreter(ref strParam, ref ldsSchema, null);
                                        // Interpreted texts replace lsMail and lsMessage. The
                                        // framing check below then decides on the flags set before
                                        // interpretation, not on these results.
                                        lsMail = strParam[0];
                                        lsMessage = strParam[1];
                                    }
                                }
                                // FrameMailStructure builds the mail when the operation is one
                                // that never uses stage templates, or when either the template
                                // subject or the template message was empty.
                                if (iRaisedById == (int)MailOperationList.ForgotPassword || iRaisedById == (int)MailOperationList.WorkFlowList ||
                                                   iRaisedById == (int)MailOperationList.WorkFlowListOwner || iRaisedById == (int)MailOperationList.Info ||
                                                    !lboolMail || !lboolSubject
                                   )
                                {
                                    // Extra named values for the framing request. Each key maps to
                                    // a list of strings and is passed as ADDITIONAL_INFORMATION.
                                    Dictionary<string, List<string>> ldicData = new Dictionary<string, List<string>>();

                                    // OBJECT_ID of every item row, passed as SUB_OBJECT_ID
                                    // whatever the sub-operation is.
                                    List<int> approvedIntegratedEntities = new List<int>();
                                    // Passed as OBJECT_ID of the framing request. Which column
                                    // fills it depends on the sub-operation switch below.
                                    List<int> iPendingIds = new List<int>();

                                    // Field<int> throws on a null or non-int OBJECT_ID. The
                                    // exception is caught below and the method returns Failure.
                                    approvedIntegratedEntities = (from row in ldsTapStages.Tables[1].AsEnumerable()
                                                                  select row.Field<int>("OBJECT_ID"))
                                                      .ToList();

                                    // The sub-operation decides which column identifies each
                                    // entry. Approved and primary-rejected lists use OBJECT_ID,
                                    // the listed pending, request, reassign, escalated and task
                                    // lists use CUR_ROUTING_ID, and anything else uses ROUTING_ID.
                                    switch (iSubOpId)
                                    {
                                        case (int)WorkFlowSubOperation.ApprovedList:
                                        case (int)WorkFlowSubOperation.SyncApprovedList:
                                        case (int)WorkFlowSubOperation.PrimaryRejectedList:
                                        case (int)WorkFlowSubOperation.SyncPrimaryRejectedList:
                                        case (int)WorkFlowSubOperation.PersonalApprovedList:
                                        case (int)WorkFlowSubOperation.SyncPersonalApprovedList:
                                            // For these lists OBJECT_ID and SUB_OBJECT_ID end up
                                            // holding the same values, in the same order.
                                            iPendingIds = (from row in ldsTapStages.Tables[1].AsEnumerable()
                                                                                       select row.Field<int>("OBJECT_ID"))
                                                      .ToList();
                                            break;
                                        case (int)WorkFlowSubOperation.PendingList:
                                        case (int)WorkFlowSubOperation.RejectedList:
                                        case (int)WorkFlowSubOperation.SecondaryPendingList:
                                        case (int)WorkFlowSubOperation.SecondaryRejectedList:
                                        case (int)WorkFlowSubOperation.IntegratedUsersList:
                                        case (int)WorkFlowSubOperation.IntegratedUsersSendEmail:

                                        case (int)WorkFlowSubOperation.SyncPendingList:
                                        case (int)WorkFlowSubOperation.SyncRejectedList:
                                        case (int)WorkFlowSubOperation.SyncSecondaryPendingList:
                                        case (int)WorkFlowSubOperation.SyncSecondaryRejectedList:
                                        case (int)WorkFlowSubOperation.SyncIntegratedUsersList:
                                        case (int)WorkFlowSubOperation.SyncIntegratedUsersSendEmail:

                                        case (int)WorkFlowSubOperation.ObjectFlowPendingList:
                                        case (int)WorkFlowSubOperation.ObjectFlowCompletedList:
                                        case (int)WorkFlowSubOperation.SyncObjectFlowPendingList:
                                        case (int)WorkFlowSubOperation.SyncObjectFlowCompletedList:

                                        case (int)WorkFlowSubOperation.PendingRequestList:
                                        case (int)WorkFlowSubOperation.ApprovedRequestList:
                                        case (int)WorkFlowSubOperation.RejectedRequestList:
                                        case (int)WorkFlowSubOperation.RequestOutForApprovalList:
                                        case (int)WorkFlowSubOperation.RequestOutApprovedList:
                                        case (int)WorkFlowSubOperation.RequestOutRejectedList:

                                        case (int)WorkFlowSubOperation.ReassignFromList:
                                        case (int)WorkFlowSubOperation.ReassignToList:
                                        case (int)WorkFlowSubOperation.ReassignUsersList:
                                        case (int)WorkFlowSubOperation.ReassignFromSendEmail:
                                        case (int)WorkFlowSubOperation.ReassignToSendEmail:
                                        case (int)WorkFlowSubOperation.ReassignUsersSendEmail:

                                        case (int)WorkFlowSubOperation.DelegatedPendingRequestList:
                                        case (int)WorkFlowSubOperation.DelegatedApprovedRequestList:
                                        case (int)WorkFlowSubOperation.DelegatedRejectedRequestList:
                                        case (int)WorkFlowSubOperation.DelegatedRequestOutForApprovalList:
                                        case (int)WorkFlowSubOperation.DelegatedRequestOutApprovedList:
                                        case (int)WorkFlowSubOperation.DelegatedRequestOutRejectedList:

                                        case (int)WorkFlowSubOperation.SyncPersonalTaskInProgressList:
                                        case (int)WorkFlowSubOperation.SyncPersonalTaskWaitingList:
                                        case (int)WorkFlowSubOperation.SyncPersonalTaskCompletedList:
                                        case (int)WorkFlowSubOperation.SyncPersonalTaskOutInProgressList:
                                        case (int)WorkFlowSubOperation.SyncPersonalTaskOutWaitingList:
                                        case (int)WorkFlowSubOperation.SyncPersonalTaskOutCompletedList:

                                        case (int)WorkFlowSubOperation.SyncWorkFlowPendingRequestList:
                                        case (int)WorkFlowSubOperation.SyncWorkFlowApprovedRequestList:
                                        case (int)WorkFlowSubOperation.SyncWorkFlowRejectedRequestList:
                                        case (int)WorkFlowSubOperation.SyncWorkFlowRequestOutForApprovalList:
                                        case (int)WorkFlowSubOperation.SyncWorkFlowRequestOutApprovedList:
                                        case (int)WorkFlowSubOperation.SyncWorkFlowRequestOutRejectedList:

                                        case (int)WorkFlowSubOperation.PersonalTaskList:
                                        case (int)WorkFlowSubOperation.SyncPersonalTaskList:

                                        case (int)WorkFlowSubOperation.EscalatedPendingList:
                                        case (int)WorkFlowSubOperation.EscalatedApprovedList:
                                        case (int)WorkFlowSubOperation.EscalatedRejectedList:
                                        case (int)WorkFlowSubOperation.SyncEscalatedPendingList:
                                        case (int)WorkFlowSubOperation.SyncEscalatedApprovedList:
                                        case (int)WorkFlowSubOperation.SyncEscalatedRejectedList:
                                            // Field<int> throws on a null CUR_ROUTING_ID as well.
                                            // The exception ends the method through the catch
                                            // block.
                                            iPendingIds = (from row in ldsTapStages.Tables[1].AsEnumerable()
                                                                                       select row.Field<int>("CUR_ROUTING_ID"))
                                                      .ToList();
                                            break;
                                        default:
                                            // Any sub-operation not listed, including -1 when no
                                            // operation row was found, uses ROUTING_ID.
                                            iPendingIds = (from row in ldsTapStages.Tables[1].AsEnumerable()
                                                                                       select row.Field<int>("ROUTING_ID"))
                                                      .ToList();
                                            break;
                                    }

                                    // Request-type lists also carry the routing detail, the
                                    // comment text and the recipients, looked up from the pending
                                    // ids and the login name.
                                    if (iSubOpId == (int)WorkFlowSubOperation.PendingRequestList ||
                                        iSubOpId == (int)WorkFlowSubOperation.ApprovedRequestList ||
                                        iSubOpId == (int)WorkFlowSubOperation.RejectedRequestList ||
                                        iSubOpId == (int)WorkFlowSubOperation.RequestOutForApprovalList ||
                                        iSubOpId == (int)WorkFlowSubOperation.RequestOutApprovedList ||
                                        iSubOpId == (int)WorkFlowSubOperation.RequestOutRejectedList ||

                                        iSubOpId == (int)WorkFlowSubOperation.DelegatedPendingRequestList ||
                                        iSubOpId == (int)WorkFlowSubOperation.DelegatedApprovedRequestList ||
                                        iSubOpId == (int)WorkFlowSubOperation.DelegatedRejectedRequestList ||
                                        iSubOpId == (int)WorkFlowSubOperation.DelegatedRequestOutForApprovalList ||
                                        iSubOpId == (int)WorkFlowSubOperation.DelegatedRequestOutApprovedList ||
                                        iSubOpId == (int)WorkFlowSubOperation.DelegatedRequestOutRejectedList ||

                                        iSubOpId == (int)WorkFlowSubOperation.SyncWorkFlowPendingRequestList ||
                                        iSubOpId == (int)WorkFlowSubOperation.SyncWorkFlowApprovedRequestList ||
                                        iSubOpId == (int)WorkFlowSubOperation.SyncWorkFlowRejectedRequestList ||
                                        iSubOpId == (int)WorkFlowSubOperation.SyncWorkFlowRequestOutForApprovalList ||
                                        iSubOpId == (int)WorkFlowSubOperation.SyncWorkFlowRequestOutApprovedList ||
                                        iSubOpId == (int)WorkFlowSubOperation.SyncWorkFlowRequestOutRejectedList
                                        )
                                    {
                                        // Table 0 holds the routing detail for the pending ids and
                                        // the login user. Table 1 holds the recipients of the
                                        // batch's mails.
                                        DataSet dsDetail = new DataSet();
                                        lstrSql = new List<string>();
                                        lstrParm = new List<string>();
                                        // Pending ids are joined with commas. The list [11, 12]
                                        // gives "11,12".
                                        lstrParm.Add(string.Join(",", iPendingIds));
                                        // The login name is the second parameter, so the detail
                                        // lookup depends on the current user.
                                        lstrParm.Add(moBaton.msLoginName);
                                        lstrSql.Add(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.GetRoutingWFMailDetail, lstrParm));

                                        lstrParm = new List<string>();
                                        lstrParm.Add(string.Join(",", updateBatchMail.mailIds));
                                        lstrSql.Add(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.GetWFMailEmailId, lstrParm));
                                        dsDetail = new DataSet();
                                        dsDetail = l_oCDBManager.GetData(lstrSql, false);

                                        if (dsDetail != null && dsDetail.Tables.Count > 0 && dsDetail.Tables[0].Rows.Count > 0)
                                        {
                                            // Reset to -1 before parsing. A value that does not
                                            // parse becomes 0, so no vault copy is made and the
                                            // comment text stays empty.
                                            iFinalStageFlag = -1;
                                            // MESSAGE_FILE_ID > 0 means the comment text is stored
                                            // as a file in the vault. A failed copy ends the
                                            // method with Failure.
                                            int.TryParse(dsDetail.Tables[0].Rows[0]["MESSAGE_FILE_ID"].ToString(), out iFinalStageFlag);
                                            // Stays empty when there is no message file or the
                                            // copy returns no path. COMMENTS then holds one empty
                                            // string.
                                            string lMessage = "";
                                            if (iFinalStageFlag > 0)
                                            {
                                                CDocument loDocument = new CDocument(ref moBaton);
                                                string lTempFilePath = "";
                                                // The file is copied from the vault for the baton's
                                                // server id, and its path comes back through
                                                // lTempFilePath. An early return here still runs the
                                                // finally block.
                                                if (loDocument.CopyFromVault(iFinalStageFlag, moBaton.iServerId, ref lTempFilePath, null, FileOperation.Copy) != ReturnCode.Successful)
                                                {
                                                    return lreDataSearch;
                                                }
                                                if(!string.IsNullOrEmpty(lTempFilePath))
                                                {
                                                    // The file is read from the temp folder under the
                                                    // copied file's name, not from the full returned
                                                    // path.
                                                    lMessage = System.IO.File.ReadAllText(Path.Combine(new CFileManager(ref moBaton).GetTempFilePath(), Path.GetFileName(lTempFilePath)));
                                                }
                                            }
                                            // Each value is wrapped in a one-element list, because
                                            // ldicData maps names to lists of strings.
                                            string LstrCol = lMessage;
                                            List<string> lstrList = new List<string>();
                                            lstrList.Add(LstrCol);
                                            // Dictionary.Add throws on a repeated key. Each key is
                                            // added at most once on any path through this block.
                                            ldicData.Add("COMMENTS", lstrList);
                                            // Only the first detail row's routing ids are passed
                                            // on, even when several pending ids were queried.
                                            string LstrCol1 = dsDetail.Tables[0].Rows[0]["ROUTING_ID"].ToString();
                                            List<string> lstrList1 = new List<string>();
                                            lstrList1.Add(LstrCol1);
                                            ldicData.Add("ROUTING_ID", lstrList1);
                                            string LstrCol2 = dsDetail.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString();
                                            List<string> lstrList2 = new List<string>();
                                            lstrList2.Add(LstrCol2);
                                            ldicData.Add("ROUTING_SUB_ID", lstrList2);
                                        }
                                        // Table 1 holds the recipients. Its existence is not
                                        // checked separately from table 0.
                                        if (dsDetail != null && dsDetail.Tables.Count > 0 && dsDetail.Tables[1].Rows.Count > 0)
                                        {
                                            // Only TO_USERS of the first recipient row is passed
                                            // on.
                                            string LstrCol = dsDetail.Tables[1].Rows[0]["TO_USERS"].ToString();
                                            List<string> lstrList = new List<string>();
                                            lstrList.Add(LstrCol);
                                            ldicData.Add("MAIL_TO_USERNAME", lstrList);
                                        }
                                    }

                                    // Only the integrated-user and reassign-user sub-operations
                                    // pass the added and removed user lists to framing.
                                    if (iSubOpId == (int)WorkFlowSubOperation.IntegratedUsersList ||
                                        iSubOpId == (int)WorkFlowSubOperation.IntegratedUsersSendEmail ||
                                        iSubOpId == (int)WorkFlowSubOperation.ReassignUsersList ||
                                        iSubOpId == (int)WorkFlowSubOperation.ReassignUsersSendEmail ||
                                        iSubOpId == (int)WorkFlowSubOperation.SyncIntegratedUsersList ||
                                        iSubOpId == (int)WorkFlowSubOperation.SyncIntegratedUsersSendEmail)
                                    {
                                        // These sub-operations require AdditionalInformation to be
                                        // non-null. The user lists are passed on only when the
                                        // keys are present.
                                        if (updateBatchMail.AdditionalInformation.Keys.Contains("REMOVE_USERS"))
                                        {
                                            ldicData.Add("REMOVE_USERS", updateBatchMail.AdditionalInformation["REMOVE_USERS"]);
                                        }
                                        if (updateBatchMail.AdditionalInformation.Keys.Contains("ADD_USERS"))
                                        {
                                            ldicData.Add("ADD_USERS", updateBatchMail.AdditionalInformation["ADD_USERS"]);
                                        }
                                    }

                                    // Holds the destination stage after any template overwrite or
                                    // personal-team owner mapping made above.
                                    List<string> lDestinationStageId = new List<string>() { iNextStageId.ToString() };
                                    ldicData.Add("DESTINATION_STAGE_ID", lDestinationStageId);

                                    // Team and object type are sent as strings, because ldicData
                                    // maps names to lists of strings.
                                    List<string> lWFTeamId = new List<string>() { iWorkFlowTeamId.ToString() };
                                    ldicData.Add("WF_TEAM_ID", lWFTeamId);

                                    List<string> lObjectType = new List<string>() { iObjectType.ToString() };
                                    ldicData.Add("OBJECT_TYPE", lObjectType);

                                    // CONTENT_TYPE NoContent with EXT_MAIL_TYPE Active asks the
                                    // framing step for subject and message text only. Its first
                                    // row supplies both.
                                    MailList mailList = new MailList()
                                    {
                                        PROCESS_ID = 1,
                                        mailHeader = new MailHeader()
                                        {
                                            OPERATION_ID = iOpId,
                                            SUB_OPERATION_ID = iSubOpId,
                                            OBJECT_ID = iPendingIds,
                                            ADDITIONAL_INFORMATION = ldicData,
                                            SUB_OBJECT_ID = approvedIntegratedEntities,
                                            OBJECT_TYPE = iObjectType,
                                            EXT_MAIL_TYPE = (int)ExtMailType.Active,
                                            CONTENT_TYPE = (int)MailContentType.NoContent,
                                        }
                                    };
                                    // The request carries a single MailList. Its framed result
                                    // comes back as the first row of table 0 of dsMail.
                                    MailRequest mMailRequest = new MailRequest();
                                    mMailRequest.mailList = new List<MailList>();
                                    mMailRequest.mailList.Add(mailList);
                                    DataSet dsMail = new DataSet();
                                    // dsMail is filled through the ref parameter. Only its
                                    // contents decide whether framing succeeded here.
                                    FrameMailStructure(mMailRequest, ref dsMail);

                                    if (dsMail != null && dsMail.Tables.Count > 0 && dsMail.Tables[0].Rows.Count > 0)
                                    {
                                        // SUBJECT and MESSAGE of the first framed row replace any
                                        // template text.
                                        lsMail = dsMail.Tables[0].Rows[0]["SUBJECT"].ToString();
                                        lsMessage = dsMail.Tables[0].Rows[0]["MESSAGE"].ToString();
                                    }
                                    else
                                    {
                                        // Without framed text there is nothing to send, so the
                                        // batch stays pending.
                                        lreDataSearch = ReturnCode.Failure;
                                        return lreDataSearch;
                                    }
                                }
                            }
                        }

                        // The action and item rows are reloaded, because the template path may
                        // have replaced ldsTapStages with pending-mail data.
                        lstrQuery = new List<string>();
                        // These reads use the same action queries that the workflow branch began
                        // with.
                        lstrParm = new List<string>();
                        lstrParm.Add(string.Join(",", updateBatchMail.mailIds));
                        lstrQuery.Add(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.GetWFMailAction, lstrParm));
                        lstrQuery.Add(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.GetWFMailActionItems, lstrParm));
                        // Assigned straight from GetData, with no empty DataSet first.
                        ldsTapStages = l_oCDBManager.GetData(lstrQuery, false);

                        // Both tables must have rows. Otherwise the values read earlier stay in
                        // place for the mailbox row.
                        if (ldsTapStages != null && ldsTapStages.Tables.Count > 1 && ldsTapStages.Tables[0].Rows.Count > 0 && ldsTapStages.Tables[1].Rows.Count > 0)
                        {
                            int.TryParse(ldsTapStages.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                            // From here on iOpId is the mail's MAIL_OPERATION_ID, and OPERATION_ID
                            // goes to iBatchOperationId. These are the values stored with the
                            // mailbox row.
                            int.TryParse(ldsTapStages.Tables[0].Rows[0]["MAIL_OPERATION_ID"].ToString(), out iOpId);
                            // OPERATION_ID is kept apart from the mailbox row's operation id.
                            int.TryParse(ldsTapStages.Tables[0].Rows[0]["OPERATION_ID"].ToString(), out iBatchOperationId);
                            int.TryParse(ldsTapStages.Tables[0].Rows[0]["PRIORITY"].ToString(), out iPriority);
                            int.TryParse(ldsTapStages.Tables[0].Rows[0]["SUB_OPERATION_ID"].ToString(), out iSubOpId);
                        }

                        // Its native server id is used to look up the Atom URLs.
                        loTool = new CTools(ref moBaton);
                        // Per-item buttons are added only for employee objects and only when the
                        // batch has more than one item.
                        if (ldsTapStages.Tables.Count > 1 && ldsTapStages.Tables[1].Rows.Count > 1 && iObjectType == (int)Objects.Employee)
                        {
                            // One pass per item row, each pass filling that item's button
                            // placeholder in the message.
                            for (int ii = 0; ii < ldsTapStages.Tables[1].Rows.Count; ii++)
                            {
                                lsMailAttach = string.Empty;
                                // CUR_ROUTING_ID is passed as the item's stage id to the button
                                // builder.
                                int.TryParse(ldsTapStages.Tables[1].Rows[ii]["CUR_ROUTING_ID"].ToString(), out iStageId);
                                int.TryParse(ldsTapStages.Tables[1].Rows[ii]["OBJECT_ID"].ToString(), out iObjectId);
                                // The markup comes back through lsMailAttach. It is empty again at
                                // the start of the next pass.
                                GetMailSendApproveRejectButton(iObjectId, iObjectType, iStageId, ref lsMailAttach);
                                // Each item's buttons replace an empty "<docN></docN>" element,
                                // where N is that item's OBJECT_ID. For object 7 the element is
                                // "<doc7></doc7>".
                                lsMessage = lsMessage.Replace("<doc" + iObjectId.ToString() + "></doc" + iObjectId.ToString() + ">", lsMailAttach);
                            }

                            // Both URLs are filled by reference. Only the Atom URL decides whether
                            // the batch-wide buttons are added.
                            loCUtility.GetAtomURL(loTool.GetNativeServerID(), ref lsServerURL, ref lsAtomeServerURL);
                            // Approve-all and reject-all buttons and the batch link are added only
                            // when an Atom server URL is configured.
                            if (lsAtomeServerURL.Length > 0)
                            {
                                // Changes lsMessage in place to add the batch-wide approve-all and
                                // reject-all buttons.
                                ManageMailSendApproveRejectAllButton(ref lsMessage, lsAtomeServerURL);
                                // The id is encrypted before the iMailId > 0 test, so the
                                // placeholder stays unreplaced for a batch id of 0, even though
                                // the value is encrypted anyway.
                                lsEncString = oCryptography.EncryptString(iMailId.ToString());
                                if (iMailId > 0 && lsMessage.Length > 0)
                                {
                                    // The mail id is encrypted and then URL-encoded, because it is
                                    // placed into link text.
                                    lsMessage = lsMessage.Replace("<BatchMailId>", HttpUtility.UrlEncode(lsEncString));
                                }
                            }
                        }
                        // Item buttons, batch buttons and the batch link are added only in this
                        // branch. Attendance mails get none of them.
                        break;

                    case MailOperationList.Attendance:

                        lstrParm = new List<string>();
                        // The mail ids are joined with commas, in the same way as in the workflow
                        // branch.
                        lstrParm.Add(string.Join(",", updateBatchMail.mailIds));
                        ldsTeamLeads = new DataSet();
                        // Table 0 has one row per team lead of the batch's mails, with TL_ID read
                        // as long.
                        ldsTeamLeads = l_oCDBManager.GetData(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.GetBatchMailTeamLeads, lstrParm), false);
                        // Assumes the team-lead query returns table 0. If it has no rows, the
                        // framing request below is sent with an empty object list.
                        if (ldsTeamLeads != null && ldsTeamLeads.Tables[0].Rows.Count > 0)
                        {
                            // Team leads are de-duplicated, so a lead over several mails in the
                            // batch appears once.
                            lTeamLeadIds = (from row in ldsTeamLeads.Tables[0].AsEnumerable()
                                            select row.Field<long>("TL_ID"))
                                      .Distinct()
                                      .ToList();
                        }

                        // Team lead ids become OBJECT_ID. Convert.ToInt32 throws OverflowException
                        // for an id outside the int range, and the catch then ends the method with
                        // Failure.
                        MailList teamLeadMailList = new MailList()
                        {
                            PROCESS_ID = 1,
                            mailHeader = new MailHeader()
                            {
                                OBJECT_ID = lTeamLeadIds.Select(x => Convert.ToInt32(x)).ToList(),
                                OPERATION_ID = iOpId,
                                SUB_OPERATION_ID = 2,
                                EXT_MAIL_TYPE = (int)ExtMailType.Active,
                                CONTENT_TYPE = (int)MailContentType.NoContent,
                            }
                        };
                        MailRequest teamLeadMailRequest = new MailRequest();
                        teamLeadMailRequest.mailList = new List<MailList>();
                        teamLeadMailRequest.mailList.Add(teamLeadMailList);
                        DataSet dsTeamLeadMail = new DataSet();
                        // The framed texts come back through dsTeamLeadMail, and its first row
                        // supplies both of them.
                        FrameMailStructure(teamLeadMailRequest, ref dsTeamLeadMail);

                        if (dsTeamLeadMail != null && dsTeamLeadMail.Tables.Count > 0 && dsTeamLeadMail.Tables[0].Rows.Count > 0)
                        {
                            lsMail = dsTeamLeadMail.Tables[0].Rows[0]["SUBJECT"].ToString();
                            lsMessage = dsTeamLeadMail.Tables[0].Rows[0]["MESSAGE"].ToString();
                        }
                        else
                        {
                            // Without framed text the method returns before anything is written,
                            // so the batch's mails keep their pending state.
                            lreDataSearch = ReturnCode.Failure;
                            return lreDataSearch;
                        }

                        lstrQuery = new List<string>();
                        lstrParm = new List<string>();
                        // The parameters are positional: a fixed first value, the operation id of
                        // the first mail, then the joined mail ids.
                        lstrParm.Add((14).ToString());
                        lstrParm.Add(iOpId.ToString());
                        lstrParm.Add(string.Join(",", updateBatchMail.mailIds));
                        lstrQuery.Add(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.GetBatchMailDetail, lstrParm));
                        // This reload supplies the object type, operation, priority and
                        // sub-operation stored with the attendance mailbox row.
                        ldsTapStages = l_oCDBManager.GetData(lstrQuery, false);

                        if (ldsTapStages != null && ldsTapStages.Tables.Count > 0 && ldsTapStages.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(ldsTapStages.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                            // As in the workflow branch, iOpId now holds MAIL_OPERATION_ID, which
                            // is what the mailbox row stores.
                            int.TryParse(ldsTapStages.Tables[0].Rows[0]["MAIL_OPERATION_ID"].ToString(), out iOpId);
                            int.TryParse(ldsTapStages.Tables[0].Rows[0]["PRIORITY"].ToString(), out iPriority);
                            int.TryParse(ldsTapStages.Tables[0].Rows[0]["SUB_OPERATION_ID"].ToString(), out iSubOpId);
                        }
                        // The attendance message is stored as framed, with no button or link
                        // replacement.
                        break;
                }

                // Nothing is written unless both subject and message are non-empty. An operation
                // id outside the cases above, or an empty template, ends here with Failure.
                if(!string.IsNullOrEmpty(lsMail) && !string.IsNullOrEmpty(lsMessage))
                {
                    // Receives the message with the identifier footer. This is the text stored as
                    // MESSAGE.
                    string lsSql = string.Empty;
                    // RightToLeft finds the last closing body tag, so the identifier goes inside
                    // the final body even if the text contains that tag earlier. For
                    // "<html><body>x</body></html>" with mail id 42, the footer "Mail Identifier:
                    // 42" is inserted just before "</body>".
                    Match match = Regex.Match(lsMessage, "</BODY>", RegexOptions.RightToLeft | RegexOptions.IgnoreCase);
                    if (lsMessage.Length > 0 && match.Success)
                    {
                        lsSql = lsMessage.Substring(0, match.Index)
                        + "<p style='color: #D3D3D3;font-size: 9px;text-align:right;'>Mail Identifier: " + iMailId.ToString() + "</p>"
                        + lsMessage.Substring(match.Index);
                    }
                    else
                    {
                        // Without a closing body tag the footer is appended at the end. For
                        // "Hello" with mail id 42, the stored text is "Hello" followed by the
                        // footer paragraph.
                        lsSql = lsMessage
                       + "<p style='color: #D3D3D3;font-size: 9px;text-align:right;'>Mail Identifier: " + iMailId.ToString() + "</p>";
                    }

                    ldsPreference = new DataSet();
                    // Each MakeParm call adds one named, typed value to ldsPreference.
                    // GetSQL("MAIL_BOX", ...) then turns that set into the mailbox statement.
                    // MAIL_ID reuses the request's batch mail id.
                    CSQLManager.MakeParm(ref ldsPreference, "MAIL_ID", DataTypes.Integer, iMailId.ToString(), DBOperators.Null);
                    // The sender is recorded as the login user from the baton.
                    CSQLManager.MakeParm(ref ldsPreference, "MAIL_FROM", DataTypes.Text, moBaton.msLoginName, DBOperators.Null);
                    // The configured prefix is placed in front of every stored subject.
                    CSQLManager.MakeParm(ref ldsPreference, "SUBJECT", DataTypes.Text, lsPrefix + lsMail, DBOperators.Null);
                    lsEncString = oCryptography.EncryptString(iMailId.ToString());

                    loTool = new CTools(ref moBaton);
                    // DATE_SENT is taken from CTools with millisecond accuracy.
                    CSQLManager.MakeParm(ref ldsPreference, "DATE_SENT", DataTypes.DateTime, loTool.GetDate(TimeAccuracy.Milliseconds), DBOperators.Null);
                    CSQLManager.MakeParm(ref ldsPreference, "OBJECT_TYPE", DataTypes.Integer, iObjectType.ToString(), DBOperators.Null);
                    CSQLManager.MakeParm(ref ldsPreference, "PRIORITY", DataTypes.Integer, iPriority.ToString(), DBOperators.Null);
                    // Both values are fixed at 0 for every combined mail.
                    CSQLManager.MakeParm(ref ldsPreference, "HAS_ATTACHMENT", DataTypes.Integer, "0", DBOperators.Null);
                    CSQLManager.MakeParm(ref ldsPreference, "POP_STATUS", DataTypes.Integer, "0", DBOperators.Null);
                    // Holds MAIL_OPERATION_ID when the reload found rows. Otherwise it holds the
                    // first mail's OPERATION_ID from the earlier lookup.
                    CSQLManager.MakeParm(ref ldsPreference, "OPERATION_ID", DataTypes.Integer, iOpId.ToString(), DBOperators.Null);
                    // The sub-operation comes from the reload when it succeeded, otherwise from
                    // the first mail's lookup.
                    CSQLManager.MakeParm(ref ldsPreference, "SUB_OPERATION_ID", DataTypes.Integer, iSubOpId.ToString(), DBOperators.Null);
                    CSQLManager.MakeParm(ref ldsPreference, "MESSAGE", DataTypes.Text, lsSql, DBOperators.Null);

                    // lstrSql collects every statement executed at the end, so the mailbox insert,
                    // the batch link, the action insert and the status update succeed or fail as
                    // one ExecuteSQL call.
                    lstrSql.Add(CSQLManager.GetSQL("MAIL_BOX", ldsPreference));
                    // The send-failure follow-up is registered for this mail id before the
                    // statements below run, so it is scheduled even if ExecuteSQL then fails.
                    loScheduleUtility.ScheduledProcessRequest(iMailId, Objects.LogMail, (int)MailMessage.MailSendFailed, (int)ObjectCategoryID.Approval);
                    // The mailbox parameters are already turned into SQL text, so a new set is
                    // built for the status update.
                    ldsPreference = null;

                    lstrParm = new List<string>();
                    // The new mail id is the first parameter of the batch link and of the action
                    // insert below.
                    lstrParm.Add(iMailId.ToString());
                    // The batch row is linked to the first mail id only, the same mail whose
                    // operation id chose the branch above.
                    lstrParm.Add(updateBatchMail.mailIds[0].ToString());
                    lstrSql.Add(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.InsertMailBatchMail, lstrParm));

                    lstrParm = new List<string>();
                    lstrParm.Add(iMailId.ToString());
                    // Adds a workflow action row for the new mailbox entry, keyed only by the mail
                    // id.
                    lstrSql.Add(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.InsertMailWFAction, lstrParm));

                    ldsPreference = new DataSet();
                    // Setting EXT_MAIL_PENDING to 0 for every mail in the batch marks them as
                    // sent, so they are not picked up again for another combined mail.
                    CSQLManager.MakeParm(ref ldsPreference, "EXT_MAIL_PENDING", DataTypes.Integer, (0).ToString(), DBOperators.Null);
                    lstrParm = new List<string>();
                    // The assignment text is built from the parameter set using the client's time
                    // zone. The joined mail ids then say which rows change.
                    lstrParm.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, ldsPreference));
                    lstrParm.Add(string.Join(",", updateBatchMail.mailIds));
                    lstrSql.Add(CSQLManager.GetSQL(Modules.Mail, (int)MailSqls.UpdateApproveRejectStatus, lstrParm));

                    // On a failed write the batch is not marked as sent, so it stays pending.
                    if (lstrSql.Count > 0 && l_oCDBManager.ExecuteSQL(lstrSql) != ReturnCode.Successful)
                    {
                        // The error message is taken from the configuration-views module before
                        // returning Failure.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ConfigurationViews, (int)ConfigurationViewsMessage.ErrorSavingFromXML));
                        lreDataSearch = ReturnCode.Failure;
                        return lreDataSearch;
                    }
                    else
                    {
                        // The only place where the method reports success, and only after
                        // ExecuteSQL returns Successful.
                        lreDataSearch = ReturnCode.Successful;
                        return lreDataSearch;
                    }
                }
                // Reached when subject or message is empty, including the case of an operation id
                // that no case handles.
                return lreDataSearch;
            }
            catch (Exception ex)
            {
                // Any exception is reported through the baton messages, and the method returns
                // Failure.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // Runs on every exit, including the early returns, so the end of diagnosis is
                // always logged.
                l_oDiag.WrenchDiagnosis(DiagnosisTrigger.AppEnd);
                // Only local references are cleared. Nothing is disposed here.
                l_oDiag = null;
                l_oCDBManager = null;
                lstrSql = null;
                iMailIds = null;
            }

            // Reached only after the catch block. lreDataSearch is still Failure, because
            // Successful is set only on a path that has already returned.
            return lreDataSearch;
        }
    }
}
