/*
 * Builds the outgoing mail request for a nonconformance event by filling the caller's
 * oDsMailSchema dataset with one main row and, for template content, recipient rows. It first
 * rejects a header with no object id or sub-operation, and template content with no recipients. It
 * then branches on the sub-operation. Re-notify and reminder take their subject and body from a
 * configured notification template through GetConfiguredMail. Create, submit, review, approve,
 * reject, close, reopen and cancel take them from GetDefaultMail. Internal recipients are resolved
 * from user ids to login names per mail mode, external addresses are written as given, and moBaton
 * carries the messages posted for failures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Mail;
using static Wrench_Shared.CEnumerator.NonConformanceList;
using DBCon = Wrench_Utilities.CDBManager;
using Diagnostics = Wrench_Utilities.CDiagnostics;
using Messages = Wrench_Shared.CMessages;
using Msg = Wrench_Shared.CMessage;
using SQL = Wrench_SQLBank.CSQLManager;
using Operations = Wrench_Shared.CEnumerator.Mail.Operations;

namespace PelvaNix
{
    public partial class CMail
    {  
        /// <summary>
        /// The built request is written into oDsMailSchema, passed by ref, rather than returned;
        /// the return code only reports the outcome. Rows already added stay in the caller's
        /// dataset even if a later step fails.
        /// </summary>
        private CEnumerator.ReturnCode NotifyNCR(Wrench_DataContract.Mail.MailList oMailList, ref DataSet oDsMailSchema)
        {
            Diagnostics oDiagnostics = new Diagnostics(ref moBaton);
            DBCon oDb = null;
            List<string> oErrMsg = new List<string>();
            List<string> memberdetails = new List<string>();

            // eRetCode stays Undefined until the last line of the try block, so every early return
            // and the catch hand back Undefined, and only a normal end of the try yields Success.
            CEnumerator.ReturnCode eRetCode = ReturnCode.Undefined;
            int nOperationId = -1;

            string sSubject = string.Empty;
            string sMessage = string.Empty;
            int nProcessId = 1;

            DataRow oRowMain = null;
            DataSet odsData = null;

            MailSubOperations eSubOperation;
            List<int> nUserIds = null;
            List<string> sExternalUserIds = null;

            int nNotificationTemplateId = -1;
            DataSet odsParms = null;

            try
            {
                // Paired with the Exit call in the finally block, which also runs on each early
                // return below.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDb = new CDBManager(ref moBaton);
                CUtility oLib = new CUtility(ref moBaton);
                CTools oTool = new CTools(ref moBaton);

                #region "Imp. Null Checks"

                // Message 2 of the nonconformance module is posted for a missing header, a null or
                // empty OBJECT_ID list, or a sub-operation id below 1. OBJECT_ID[0] is read later,
                // so the count check must come before it.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null
                        || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    Messages oMessages = moBaton.Messages;
                    Msg oMsg = CMsgManager.GetMessage(Modules.NONCONFORMANCE_LIST, 2);
                    oMessages.Add(oMsg);

                    return eRetCode;
                }

                // Only template content (CONTENT_TYPE 1) is rejected when both recipient lists are
                // null or empty; batch content can pass with no recipients.
                if(oMailList.mailHeader.CONTENT_TYPE == 1 && (oMailList.mailInternalUsers == null || oMailList.mailInternalUsers.Count == 0)
                       && (oMailList.mailExternalUsers == null || oMailList.mailExternalUsers.Count == 0))
                {
                    Messages oMessages = moBaton.Messages;
                    Msg oMsg = CMsgManager.GetMessage(Modules.NONCONFORMANCE_LIST, 2);
                    oMessages.Add(oMsg);

                    return eRetCode;
                }

                #endregion

                // The default of 1 is replaced here; a null PROCESS_ID makes .Value throw, which
                // lands in the catch and returns Undefined.
                nProcessId = oMailList.PROCESS_ID.Value;
                nOperationId = oMailList.mailHeader.OPERATION_ID;
                // The raw id is cast without a range check, so a value matching no case below adds
                // nothing and the method still returns Success.
                eSubOperation = (MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID;

                switch (eSubOperation)
                {
                    #region "Re-Notify"

                    case MailSubOperations.ReNotify:
                    case MailSubOperations.Reminder:

                        // Any other content type adds nothing for re-notify and reminder, yet
                        // still ends in Success.
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            // The rows below are created from tables of oDsMailSchema, so this
                            // call comes before any row is built.
                            GetInputSchema(Operations.Templates, ref oDsMailSchema);

                            odsParms = new DataSet();
                            // The first object id serves as the NOTIFICATION_ID key in
                            // NOTIFICATION_CONFIG, and that row's MAIL_TEMPLATE_ID is read into
                            // nNotificationTemplateId.
                            SQL.MakeParm(ref odsParms, "NOTIFICATION_ID", DBManager.DataTypes.Number,
                                            oMailList.mailHeader.OBJECT_ID[0].ToString(), DBManager.DBOperators.Equals);
                            oDb.GetFieldValue("NOTIFICATION_CONFIG", "MAIL_TEMPLATE_ID",
                                               ref nNotificationTemplateId, odsParms);

                            // nNotificationTemplateId starts at -1; unless the lookup sets a
                            // positive id, no mail is built and the method still returns Success.
                            if (nNotificationTemplateId > 0)
                            {
                                // A failed template lookup returns with eRetCode still Undefined.
                                if (GetConfiguredMail(nNotificationTemplateId, Objects.NonConformance, oMailList.mailHeader.OBJECT_ID[0], oMailList.mailHeader.SUB_OBJECT_ID, ref sSubject, ref sMessage, null) == ReturnCode.Failed)
                                    return eRetCode;

                                // The signature is HTML appended to the body, using the current
                                // user name held by moBaton.
                                sMessage += "<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>" + moBaton.sUserName + "</div>";

                                oRowMain = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                oRowMain["PROCESS_ID"] = nProcessId;
                                oRowMain["SUBJECT"] = sSubject;
                                oRowMain["MESSAGE"] = sMessage;
                                oRowMain["OPERATION_ID"] = nOperationId;
                                oRowMain["SUB_OPERATION_ID"] = (int)eSubOperation;
                                oRowMain["PRIORITY"] = 0;
                                // This branch records the first SUB_OBJECT_ID with type
                                // NonConformance, whereas the default-mail branch records the
                                // first OBJECT_ID with type NonConformanceList.
                                oRowMain["OBJECT_ID"] = oMailList.mailHeader.SUB_OBJECT_ID[0];
                                oRowMain["OBJECT_TYPE"] = (int)Objects.NonConformance;
                                oRowMain["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oRowMain);

                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    // Only mail modes 0, 1 and 2 are scanned, so an internal user
                                    // whose MAIL_MODE falls outside that range gets no row.
                                    for (int nMailMode = 0; nMailMode <= 2; nMailMode++)
                                    {
                                        // Example: users (5, mode 0), (7, mode 0) and (5, mode 1)
                                        // give the list 5,7 for mode 0 and 5 for mode 1. User 5
                                        // thus gets one row per mode, but never a duplicate within
                                        // one mode.
                                        nUserIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == nMailMode).Select(x => x.USER_ID).Distinct().ToList();
                                        if (nUserIds.Count > 0)
                                        {
                                            memberdetails = new List<string>();
                                            memberdetails.Add(string.Join(",", nUserIds));
                                            // Query 243 of the mail module receives the
                                            // comma-joined ids as its only argument. Each returned
                                            // row's LOGIN_NAME becomes one recipient row carrying
                                            // the current mode. A null result, or one with no
                                            // tables, adds nothing for that mode.
                                            odsData = oDb.GetData(SQL.GetSQL(Modules.MAIL, 243, memberdetails), false);
                                            if (odsData != null && odsData.Tables.Count > 0)
                                            {
                                                for (int i = 0; i < odsData.Tables[0].Rows.Count; i++)
                                                {
                                                    oRowMain = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                    oRowMain["PROCESS_ID"] = nProcessId;
                                                    oRowMain["LOGIN_NAME"] = odsData.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                    oRowMain["MAIL_MODE"] = nMailMode;
                                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRowMain);
                                                }
                                            }
                                        }
                                    }
                                }

                                if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                {
                                    for (int nMailMode = 0; nMailMode <= 2; nMailMode++)
                                    {
                                        // External addresses need no lookup; each distinct address
                                        // per mode becomes one row exactly as supplied.
                                        sExternalUserIds = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == nMailMode).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                        for (int i = 0; i < sExternalUserIds.Count; i++)
                                        {
                                            oRowMain = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                            oRowMain["PROCESS_ID"] = nProcessId;
                                            oRowMain["EXTERNAL_MAIL_ID"] = sExternalUserIds[i];
                                            oRowMain["MAIL_MODE"] = nMailMode;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRowMain);
                                        }
                                    }
                                }
                            }
                        }

                        break;

                        #endregion

                    #region "Default Mail"

                    // These sub-operations share one path, with the mail text chosen inside
                    // GetDefaultMail from the header.
                    case MailSubOperations.Create:
                    case MailSubOperations.Submit:
                    case MailSubOperations.Review:
                    case MailSubOperations.Approve:
                    case MailSubOperations.Reject:
                    case MailSubOperations.Close:
                    case MailSubOperations.Reopen:
                    case MailSubOperations.Cancel:

                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            // As in the re-notify branch, the schema must be loaded before rows
                            // are created from its tables.
                            GetInputSchema(Operations.Templates, ref oDsMailSchema);

                            // GetDefaultMail answers Failure when no default mail is set (as CMail.NotifyMaster/CMail.NotifyDelegateRequest compare it), never Undefined
                            if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == ReturnCode.Failed)
                                return eRetCode;

                            oRowMain = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                            oRowMain["PROCESS_ID"] = nProcessId;
                            oRowMain["SUBJECT"] = sSubject;
                            oRowMain["MESSAGE"] = sMessage;
                            oRowMain["OPERATION_ID"] = nOperationId;
                            oRowMain["SUB_OPERATION_ID"] = (int)eSubOperation;
                            oRowMain["PRIORITY"] = 0;
                            // Unlike re-notify, the main row here takes the first OBJECT_ID and
                            // the NonConformanceList object type.
                            oRowMain["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                            oRowMain["OBJECT_TYPE"] = (int)Objects.NonConformanceList;
                            oRowMain["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oRowMain);

                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                // Recipient rows are built exactly as in the re-notify branch:
                                // modes 0 to 2, internal ids resolved through query 243, and
                                // external addresses copied per mode.
                                for (int nMailMode = 0; nMailMode <= 2; nMailMode++)
                                {
                                    nUserIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == nMailMode).Select(x => x.USER_ID).Distinct().ToList();
                                    if (nUserIds.Count > 0)
                                    {
                                        memberdetails = new List<string>();
                                        memberdetails.Add(string.Join(",", nUserIds));
                                        odsData = oDb.GetData(SQL.GetSQL(Modules.MAIL, 243, memberdetails), false);
                                        if (odsData != null && odsData.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < odsData.Tables[0].Rows.Count; i++)
                                            {
                                                oRowMain = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                oRowMain["PROCESS_ID"] = nProcessId;
                                                oRowMain["LOGIN_NAME"] = odsData.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                oRowMain["MAIL_MODE"] = nMailMode;
                                                oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRowMain);
                                            }
                                        }
                                    }
                                }
                            }

                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {
                                for (int nMailMode = 0; nMailMode <= 2; nMailMode++)
                                {
                                    sExternalUserIds = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == nMailMode).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int i = 0; i < sExternalUserIds.Count; i++)
                                    {
                                        oRowMain = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                        oRowMain["PROCESS_ID"] = nProcessId;
                                        oRowMain["EXTERNAL_MAIL_ID"] = sExternalUserIds[i];
                                        oRowMain["MAIL_MODE"] = nMailMode;
                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRowMain);
                                    }
                                }
                            }
                        }
                        else if (oMailList.mailHeader.CONTENT_TYPE == 2)
                        {
                            // Batch content loads the BatchMail schema and gets only a main row
                            // with BATCH_MAIL_ID 0. No recipient rows are written here, and the
                            // recipient lists are not read.
                            GetInputSchema(Operations.BatchMail, ref oDsMailSchema);

                            // GetDefaultMail answers Failure when no default mail is set (as CMail.NotifyMaster/CMail.NotifyDelegateRequest compare it), never Undefined
                            if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == ReturnCode.Failed)
                                return eRetCode;

                            oRowMain = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                            oRowMain["PROCESS_ID"] = nProcessId;
                            oRowMain["SUBJECT"] = sSubject;
                            oRowMain["MESSAGE"] = sMessage;
                            oRowMain["BATCH_MAIL_ID"] = 0;
                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oRowMain);
                        }

                        break;

                        #endregion
                }

                // Also reached when a branch built nothing, such as a non-positive template id or
                // an unmatched content type.
                eRetCode = ReturnCode.Success;
            }
            catch (Exception Ex)
            {
                // The exception text fills message 1 of the nonconformance module. eRetCode stays
                // Undefined, and any rows added before the exception remain in oDsMailSchema.
                oErrMsg = new List<string>();
                oErrMsg.Add(Ex.Message);
                Messages oMessages = moBaton.Messages;
                Msg oMsg = CMsgManager.GetMessage(Modules.NONCONFORMANCE_LIST, 1, oErrMsg);
                oMessages.Add(oMsg);
            }

            finally
            {
                // Runs on every exit path, including the early returns, so each Enter logged at
                // the start gets its Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oErrMsg = null;
                memberdetails = null;
            }

            return eRetCode;
        }
    }
}
