/*
 * Builds the input tables for a delegation notification mail from a MailList, ready for a send
 * operation, and reports success or failure instead of throwing. The method first validates the
 * header and recipients, then switches on the sub-operation. For content type 1 it fetches the
 * send-mail schema into the by-ref DataSet, writes one main row, and adds recipient rows per mail
 * mode. Internal users are resolved to login names through a database query, while external
 * addresses are copied directly. The two "with attach" sub-operations also add attachment rows.
 * Every error is recorded in moBaton.Messages, and diagnostics log entry and exit around the whole
 * run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Mail;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMail
    {
        #region METHOD: NotifyDelegateRequest
        /// <summary>
        /// Returns Successfull only when the try block runs to its end, and Failure otherwise.
        /// oDsMailSchema is replaced and filled in place, so on failure it may hold a schema with
        /// some rows already added. Errors are never thrown to the caller; they are added to
        /// moBaton.Messages as Error messages of the Mail module.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode NotifyDelegateRequest(MailList oMailList, ref DataSet oDsMailSchema)
        {
            // Created before the try so the finally block can always log the exit trace, including
            // on the early Failure returns inside the try.
            CDiagnostics oWTDia = new CDiagnostics(ref moBaton);
            CDBManager oWTDBManager = null;

            List<string> strArray = new List<string>();
            List<string> args = new List<string>();
            CUtility oWTUtility = null;

            // Starts as Failure and is only set to Successfull after the switch, so the catch path
            // and any exception leave Failure as the result.
            CEnumerator.ReturnCode ioReturn = CEnumerator.ReturnCode.Failure;

            CTools oWTTools = null;

            int iOperId = -1;

            string sSubject = string.Empty;
            string sMessage = string.Empty;
            // This initial 1 is never used for output, because PROCESS_ID overwrites it before any
            // row is built.
            int iProcess_Id = 1;
            DataRow ioDataRow = null;
            DataSet oDsUser = null;

            List<int> Res_User = new List<int>();

            try
            {
                // Paired with the Exit trace in the finally block, so each call logs one Enter and
                // one Exit.
                oWTDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // All helpers share the moBaton instance, so messages and context they record end
                // up in the same place as this method's own messages.
                oWTDBManager = new CDBManager(ref moBaton);
                oWTUtility = new CUtility(ref moBaton);
                oWTTools = new CTools(ref moBaton);

                // The checks short-circuit left to right, so each one guards the next from a null
                // dereference. A SUB_OPERATION_ID of zero or below is rejected here, before it is
                // cast to the delegation enum.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    // Message 2 of the Mail module is also used for the missing-recipient case
                    // below, so the two rejections look the same in the message list.
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.Mail, 2),
                        "",
                        -1,
                        -1,
                        "",
                        1,
                        null,
                        CEnumerator.MessageType.Error);

                    // A return inside try still runs the finally block, so diagnostics exit
                    // logging happens here too.
                    return CEnumerator.ReturnCode.Failure;
                }

                // The recipient requirement applies only to content type 1. Other content types
                // pass without recipients, and the switch below builds no rows for them.
                if (oMailList.mailHeader.CONTENT_TYPE == 1)
                {
                    if (oMailList.mailInternalUsers == null || oMailList.mailInternalUsers.Count == 0)
                    {
                        // Fails only when both lists are null or empty. For example, no internal
                        // users and one external address passes, because the outer if fails first.
                        if (oMailList.mailExternalUsers == null || oMailList.mailExternalUsers.Count == 0)
                        {
                            moBaton.Messages.Add(
                               CMsgManager.GetMessage(CEnumerator.Modules.Mail, 2),
                               "",
                               -1,
                               -1,
                               "",
                               1,
                               null,
                               CEnumerator.MessageType.Error);
                            return CEnumerator.ReturnCode.Failure;
                        }
                    }
                }

                // PROCESS_ID is nullable. If it has no value, .Value throws, the catch records the
                // exception text, and the method returns Failure. The id read here is stamped on
                // every row this method adds.
                iProcess_Id = oMailList.PROCESS_ID.Value;
                iOperId = oMailList.mailHeader.OPERATION_ID;

                // Sub-operations not listed below have no case and there is no default, so they
                // reach the success assignment without touching oDsMailSchema.
                switch ((CEnumerator.Delegation.MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID)
                {
                    // These five sub-operations build the main row and recipients only, and ignore
                    // any entries in mailAttachments.
                    case CEnumerator.Delegation.MailSubOperations.DELEGATE_APPROVAL:
                    case CEnumerator.Delegation.MailSubOperations.DELEGATE_REJECTION:
                    case CEnumerator.Delegation.MailSubOperations.DELEGATE_ASSIGNEDMODEWITHRESPONSE:
                    case CEnumerator.Delegation.MailSubOperations.DELEGATE_ASSIGNEDMODE:
                    case CEnumerator.Delegation.MailSubOperations.DELEGATE_BASICMODE:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            // The code below indexes tables named INPUT_MAIN,
                            // INPUT_MAIL_RECIPIENTS_INTERNAL and INPUT_MAIL_RECIPIENTS_EXTERNAL in
                            // the DataSet returned here. A missing table gives null, so NewRow
                            // throws and the catch turns that into Failure.
                            GetInputSchema(CEnumerator.Mail.Operations.SendMail, ref oDsMailSchema);
                            // Fills sSubject and sMessage from the header. On its failure the
                            // method returns at once, after the schema has been fetched but before
                            // any row is added.
                            if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failure)
                            {
                                return CEnumerator.ReturnCode.Failure;
                            }

                            // Exactly one INPUT_MAIN row is written per call. ioDataRow is reused
                            // for every row added later, and each row is added before the variable
                            // is reassigned.
                            ioDataRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();

                            ioDataRow["PROCESS_ID"] = iProcess_Id;
                            ioDataRow["SUBJECT"] = sSubject;
                            ioDataRow["MESSAGE"] = sMessage;
                            ioDataRow["OPERATION_ID"] = iOperId;
                            ioDataRow["SUB_OPERATION_ID"] = (int)oMailList.mailHeader.SUB_OPERATION_ID;
                            ioDataRow["PRIORITY"] = 0;
                            // Only the first OBJECT_ID is used even when the list holds several.
                            // The validation above guarantees at least one element, so index 0 is
                            // in range.
                            ioDataRow["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                            // Written as the same fixed value for every mail built by this method.
                            ioDataRow["OBJECT_TYPE"] = 104;
                            ioDataRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;

                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(ioDataRow);

                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                //To (mode:0)
                                Res_User = new List<int>();
                                // Distinct applies within one mode only. For example, if user 7 is
                                // listed once as To and once as CC, they get one To row and one CC
                                // row. Entries whose MAIL_MODE is not To, CC or BCC match none of
                                // the three filters and are dropped without notice.
                                Res_User = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.To).Select(x => x.USER_ID).Distinct().ToList();
                                if (Res_User.Count > 0)
                                {
                                    oDsUser = new DataSet();
                                    args = new List<string>();
                                    // Builds a single comma-separated argument from the distinct
                                    // ids. For example, To users [12, 5, 12] become "12,5".
                                    args.Add(string.Join(",", Res_User.Select(p => p).ToList()));
                                    // Query 243 of the Delegation module is built from that list.
                                    // Only the LOGIN_NAME column of its first table is read, and
                                    // one recipient row is added per returned row. The output
                                    // therefore follows the query's rows, not the count of input
                                    // ids.
                                    oDsUser = oWTDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Delegation, 243, args));
                                    // A null or tableless result skips this mode without raising
                                    // an error, so unresolved users simply receive nothing.
                                    if (oDsUser != null && oDsUser.Tables.Count > 0)
                                    {
                                        for (int r = 0; r < oDsUser.Tables[0].Rows.Count; r++)
                                        {
                                            ioDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            ioDataRow["PROCESS_ID"] = iProcess_Id;
                                            ioDataRow["LOGIN_NAME"] = oDsUser.Tables[0].Rows[r]["LOGIN_NAME"].ToString();
                                            ioDataRow["MAIL_MODE"] = (int)(CEnumerator.Mail.MailMode.To);
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(ioDataRow);
                                        }
                                    }
                                }

                                //CC (mode:1)
                                Res_User = new List<int>();
                                // Same lookup as the To block, filtered to CC entries. Each mode
                                // runs its own query, so a list with all three modes makes three
                                // database calls.
                                Res_User = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.CC).Select(x => x.USER_ID).Distinct().ToList();
                                if (Res_User.Count > 0)
                                {
                                    oDsUser = new DataSet();
                                    args = new List<string>();
                                    args.Add(string.Join(",", Res_User.Select(p => p).ToList()));
                                    oDsUser = oWTDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Delegation, 243, args));

                                    if (oDsUser != null && oDsUser.Tables.Count > 0)
                                    {
                                        for (int r = 0; r < oDsUser.Tables[0].Rows.Count; r++)
                                        {
                                            ioDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            ioDataRow["PROCESS_ID"] = iProcess_Id;
                                            ioDataRow["LOGIN_NAME"] = oDsUser.Tables[0].Rows[r]["LOGIN_NAME"].ToString();
                                            ioDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.CC;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(ioDataRow);
                                        }
                                    }
                                }

                                //BCC (mode:2)
                                Res_User = new List<int>();
                                // Same lookup again for BCC entries. Rows for all modes go into
                                // the one internal recipient table and are told apart only by
                                // MAIL_MODE.
                                Res_User = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC).Select(x => x.USER_ID).Distinct().ToList();
                                if (Res_User.Count > 0)
                                {
                                    oDsUser = new DataSet();
                                    args = new List<string>();
                                    args.Add(string.Join(",", Res_User.Select(p => p).ToList()));
                                    oDsUser = oWTDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Delegation, 243, args));

                                    if (oDsUser != null && oDsUser.Tables.Count > 0)
                                    {
                                        for (int r = 0; r < oDsUser.Tables[0].Rows.Count; r++)
                                        {
                                            ioDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            ioDataRow["PROCESS_ID"] = iProcess_Id;
                                            ioDataRow["LOGIN_NAME"] = oDsUser.Tables[0].Rows[r]["LOGIN_NAME"].ToString();
                                            ioDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.BCC;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(ioDataRow);
                                        }
                                    }
                                }
                            }
                            //EXTERNAL
                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {
                                //To (mode:0)
                                List<string> Res_Usr = new List<string>();
                                Res_Usr = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.To).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < Res_Usr.Count; i++)
                                {
                                    ioDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    ioDataRow["PROCESS_ID"] = iProcess_Id;
                                    ioDataRow["EXTERNAL_MAIL_ID"] = Res_Usr[i];
                                    ioDataRow["MAIL_MODE"] = (int)(CEnumerator.Mail.MailMode.To);
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(ioDataRow);
                                }

                                //CC (mode:1)
                                Res_Usr = new List<string>();
                                // CC addresses are collected independently of To, so an address
                                // listed in both modes gets one row per mode.
                                Res_Usr = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.CC).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < Res_Usr.Count; i++)
                                {
                                    ioDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    ioDataRow["PROCESS_ID"] = iProcess_Id;
                                    ioDataRow["EXTERNAL_MAIL_ID"] = Res_Usr[i];
                                    ioDataRow["MAIL_MODE"] = (int)(CEnumerator.Mail.MailMode.CC);
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(ioDataRow);
                                }

                                //BCC (mode:2)
                                Res_Usr = new List<string>();
                                // BCC pass. When all external entries use other modes, the table
                                // gets no rows from this list, even though it passed validation.
                                Res_Usr = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < Res_Usr.Count; i++)
                                {
                                    ioDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    ioDataRow["PROCESS_ID"] = iProcess_Id;
                                    ioDataRow["EXTERNAL_MAIL_ID"] = Res_Usr[i];
                                    ioDataRow["MAIL_MODE"] = (int)(CEnumerator.Mail.MailMode.BCC);
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(ioDataRow);
                                }
                            }
                        }
                        break;
                    // These two sub-operations do everything the first group does and then add
                    // attachment rows.
                    case CEnumerator.Delegation.MailSubOperations.DELEGATE_APPROVAL_WITHATTACH:
                    case CEnumerator.Delegation.MailSubOperations.DELEGATE_REJECTION_WITHATTACH:
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            // The steps up to the attachment block repeat the first group line for
                            // line. A change to the main or recipient rows in one branch needs the
                            // same change here to keep both kinds of mail alike.
                            GetInputSchema(CEnumerator.Mail.Operations.SendMail, ref oDsMailSchema);
                            // As in the first group, a failed default mail returns before any row
                            // is written to the fetched schema.
                            if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == CEnumerator.ReturnCode.Failure)
                            {
                                return CEnumerator.ReturnCode.Failure;
                            }

                            ioDataRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();

                            ioDataRow["PROCESS_ID"] = iProcess_Id;
                            ioDataRow["SUBJECT"] = sSubject;
                            ioDataRow["MESSAGE"] = sMessage;
                            ioDataRow["OPERATION_ID"] = iOperId;
                            ioDataRow["SUB_OPERATION_ID"] = (int)oMailList.mailHeader.SUB_OPERATION_ID;
                            ioDataRow["PRIORITY"] = 0;
                            // The index is safe here for the same reason as in the first group:
                            // validation rejects an empty OBJECT_ID list.
                            ioDataRow["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                            ioDataRow["OBJECT_TYPE"] = 104;
                            ioDataRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;

                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(ioDataRow);

                            // Internal recipients are resolved per mode through query 243, exactly
                            // as in the first group.
                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                //To (mode:0)
                                Res_User = new List<int>();
                                Res_User = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.To).Select(x => x.USER_ID).Distinct().ToList();
                                if (Res_User.Count > 0)
                                {
                                    oDsUser = new DataSet();
                                    args = new List<string>();
                                    args.Add(string.Join(",", Res_User.Select(p => p).ToList()));
                                    oDsUser = oWTDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Delegation, 243, args));
                                    if (oDsUser != null && oDsUser.Tables.Count > 0)
                                    {
                                        for (int r = 0; r < oDsUser.Tables[0].Rows.Count; r++)
                                        {
                                            ioDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            ioDataRow["PROCESS_ID"] = iProcess_Id;
                                            ioDataRow["LOGIN_NAME"] = oDsUser.Tables[0].Rows[r]["LOGIN_NAME"].ToString();
                                            ioDataRow["MAIL_MODE"] = (int)(CEnumerator.Mail.MailMode.To);
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(ioDataRow);
                                        }
                                    }
                                }

                                //CC (mode:1)
                                Res_User = new List<int>();
                                Res_User = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.CC).Select(x => x.USER_ID).Distinct().ToList();
                                if (Res_User.Count > 0)
                                {
                                    oDsUser = new DataSet();
                                    args = new List<string>();
                                    args.Add(string.Join(",", Res_User.Select(p => p).ToList()));
                                    oDsUser = oWTDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Delegation, 243, args));

                                    if (oDsUser != null && oDsUser.Tables.Count > 0)
                                    {
                                        for (int r = 0; r < oDsUser.Tables[0].Rows.Count; r++)
                                        {
                                            ioDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            ioDataRow["PROCESS_ID"] = iProcess_Id;
                                            ioDataRow["LOGIN_NAME"] = oDsUser.Tables[0].Rows[r]["LOGIN_NAME"].ToString();
                                            ioDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.CC;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(ioDataRow);
                                        }
                                    }
                                }

                                //BCC (mode:2)
                                Res_User = new List<int>();
                                Res_User = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC).Select(x => x.USER_ID).Distinct().ToList();
                                if (Res_User.Count > 0)
                                {
                                    oDsUser = new DataSet();
                                    args = new List<string>();
                                    args.Add(string.Join(",", Res_User.Select(p => p).ToList()));
                                    oDsUser = oWTDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Delegation, 243, args));

                                    if (oDsUser != null && oDsUser.Tables.Count > 0)
                                    {
                                        for (int r = 0; r < oDsUser.Tables[0].Rows.Count; r++)
                                        {
                                            ioDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            ioDataRow["PROCESS_ID"] = iProcess_Id;
                                            ioDataRow["LOGIN_NAME"] = oDsUser.Tables[0].Rows[r]["LOGIN_NAME"].ToString();
                                            ioDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.BCC;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(ioDataRow);
                                        }
                                    }
                                }
                            }
                            //EXTERNAL
                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {
                                //To (mode:0)
                                List<string> Res_Usr = new List<string>();
                                Res_Usr = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.To).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < Res_Usr.Count; i++)
                                {
                                    ioDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    ioDataRow["PROCESS_ID"] = iProcess_Id;
                                    ioDataRow["EXTERNAL_MAIL_ID"] = Res_Usr[i];
                                    ioDataRow["MAIL_MODE"] = (int)(CEnumerator.Mail.MailMode.To);
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(ioDataRow);
                                }

                                //CC (mode:1)
                                Res_Usr = new List<string>();
                                Res_Usr = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.CC).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < Res_Usr.Count; i++)
                                {
                                    ioDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    ioDataRow["PROCESS_ID"] = iProcess_Id;
                                    ioDataRow["EXTERNAL_MAIL_ID"] = Res_Usr[i];
                                    ioDataRow["MAIL_MODE"] = (int)(CEnumerator.Mail.MailMode.CC);
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(ioDataRow);
                                }

                                //BCC (mode:2)
                                Res_Usr = new List<string>();
                                Res_Usr = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Mail.MailMode.BCC).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < Res_Usr.Count; i++)
                                {
                                    ioDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    ioDataRow["PROCESS_ID"] = iProcess_Id;
                                    ioDataRow["EXTERNAL_MAIL_ID"] = Res_Usr[i];
                                    ioDataRow["MAIL_MODE"] = (int)(CEnumerator.Mail.MailMode.BCC);
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(ioDataRow);
                                }
                            }

                            //Attachment
                            if (oMailList.mailAttachments != null && oMailList.mailAttachments.Count > 0)
                            {
                                // Each attachment entry gives one row with no de-duplication, so
                                // repeated entries give repeated rows. The INPUT_MAIL_ATTACHMENT
                                // table must exist in the fetched schema, or NewRow throws and the
                                // method returns Failure.
                                for (int k = 0; k < oMailList.mailAttachments.Count; k++)
                                {
                                    ioDataRow = oDsMailSchema.Tables["INPUT_MAIL_ATTACHMENT"].NewRow();
                                    ioDataRow["PROCESS_ID"] = iProcess_Id;
                                    // IDOC_ID, REV_NO and DOC_ASSODOC are copied as they stand.
                                    // The entries are not checked against any store here.
                                    ioDataRow["IDOC_ID"] = oMailList.mailAttachments[k].IDOC_ID;
                                    ioDataRow["REV_NO"] = oMailList.mailAttachments[k].REV_NO;
                                    ioDataRow["DOC_ASSODOC"] = oMailList.mailAttachments[k].DOC_ASSODOC;
                                    oDsMailSchema.Tables["INPUT_MAIL_ATTACHMENT"].Rows.Add(ioDataRow);
                                }
                            }
                        }
                        break;

                }

                // Also reached when the content type is not 1 or the sub-operation has no case, so
                // success does not guarantee that any row was added.
                ioReturn = CEnumerator.ReturnCode.Successfull;

            }
            catch (Exception ex)
            {
                // The exception message is passed as the argument of Mail message 1. ioReturn
                // stays Failure, and rows added before the throw remain in oDsMailSchema.
                strArray = new List<string>();
                strArray.Add(ex.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.Mail, 1, strArray),
                    "",
                    -1,
                    -1,
                    "",
                    1,
                    null,
                    CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs after normal completion, after the catch, and after every early return, so
                // the Exit trace always closes the Enter logged at the start.
                oWTDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oWTDia = null;
                strArray = null;
                args = null;
            }
            // Reached only after normal completion or a caught exception. The early validation and
            // default-mail failures return from inside the try instead.
            return ioReturn;
        }

        #endregion
    }
}
