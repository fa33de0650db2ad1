/*
 * Builds the input for a live-commenting alert mail by filling a DataSet the caller passes in.
 * NotifyLiveCommenting checks the MailList, then calls GetInputSchema to shape oDsMailSchema and
 * GetDefaultMail to get the subject and body. It then adds one INPUT_MAIN row, plus one recipient
 * row per distinct internal login or external address for each mail mode 0, 1 and 2 (TO, CC, BCC).
 * Internal user ids become login names through a GetUserDetails query run by CDBManager. Problems
 * are reported through moBaton.Messages and a Failure return code, with entry and exit diagnostics
 * recorded around the work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Mail;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CMail
    {
        #region Live Commenting

        /// <summary>
        /// Returns Success once the schema is filled, or when the sub-operation or content type
        /// needs no rows. Returns Failure when validation fails, GetDefaultMail fails or an
        /// exception is thrown. oDsMailSchema is passed by ref because GetInputSchema may replace
        /// it, and the caller reads the rows added here.
        /// </summary>
        private CEnumerator.ReturnCode NotifyLiveCommenting(MailList oMailList, ref DataSet oDsMailSchema)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            List<string> loCMsgParams = new List<string>();
            List<string> loListParams = new List<string>();
            // Starts as Failure, so every early return inside the try reports failure. Only the
            // end of the try block changes it to Success.
            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Failure;
            int lnOpId = -1; int lnPId = 1; DataSet loDsResult = null;
            string lsSubject = string.Empty; string lsMessage = string.Empty;
            CEnumerator.LiveCommenting.MailSubOperations subOperation;
            DataRow loDr = null;

            try
            {
                // The matching FunctionExit call is in the finally block, so it also runs after
                // early returns and exceptions.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);

                oDB = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                //Validation
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    // Rejects a request with no header, no object ids or a sub-operation id below
                    // 1 before any schema or database work happens.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NotifyMail, 2, null, 1));
                    return loReturnCode;
                }
                // Content type 1 is the only type that builds recipient rows below, so it must
                // have at least one internal or external user. Either list alone is enough.
                if (oMailList.mailHeader.CONTENT_TYPE == 1)
                {
                    if (oMailList.mailInternalUsers == null || oMailList.mailInternalUsers.Count == 0)
                    {
                        if (oMailList.mailExternalUsers == null || oMailList.mailExternalUsers.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NotifyMail, 2, null, 1));
                            return loReturnCode;
                        }
                    }
                }

                lnPId = (int)oMailList.PROCESS_ID;
                lnOpId = oMailList.mailHeader.OPERATION_ID;
                // A number with no matching enum member still casts without error. It falls
                // through to the default branch and returns Success with nothing added.
                subOperation = (CEnumerator.LiveCommenting.MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID;

                // All three alert sub-operations share one path. Any other sub-operation is
                // accepted, but this method adds no rows for it.
                switch (subOperation)
                {
                    case CEnumerator.LiveCommenting.MailSubOperations.SendNewCommentAlert:
                    case CEnumerator.LiveCommenting.MailSubOperations.SendReplyToCommentAlert:
                    case CEnumerator.LiveCommenting.MailSubOperations.SendReplyOnCommentsAlert:

                        // For any other content type, these sub-operations also return Success and
                        // this method adds no rows to the schema.
                        if (oMailList.mailHeader.CONTENT_TYPE == 1)
                        {
                            // The SendNewCommentAlert schema is used for all three sub-operations.
                            // It must be loaded first so that the INPUT_MAIN and recipient tables
                            // exist before NewRow is called on them.
                            GetInputSchema(CEnumerator.Mail.Operations.SendNewCommentAlert, ref oDsMailSchema);

                            // If the default subject and body cannot be produced, the method stops
                            // here with Failure, before any rows are added. This method adds no
                            // message of its own for that case.
                            if (GetDefaultMail(oMailList.mailHeader, ref lsSubject, ref lsMessage) == CEnumerator.ReturnCode.Failure)
                                return loReturnCode;

                            // Exactly one main row is written per call. Every recipient row below
                            // repeats its PROCESS_ID to link back to it.
                            loDr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                            loDr["PROCESS_ID"] = lnPId;
                            loDr["SUBJECT"] = lsSubject;
                            loDr["MESSAGE"] = lsMessage;
                            loDr["OPERATION_ID"] = lnOpId;
                            loDr["SUB_OPERATION_ID"] = (int)subOperation;
                            loDr["PRIORITY"] = 0;
                            // Only the first object id is written. Any further ids in OBJECT_ID
                            // are not used by this method.
                            loDr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                            loDr["OBJECT_TYPE"] = (int)CEnumerator.SQLQueryType.ND_LIVE_COMMENTS;
                            loDr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(loDr);

                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                // Internal users are handled in three passes by MAIL_MODE 0, 1 and
                                // 2. A user with any other MAIL_MODE gets no row, and a user
                                // listed under two modes gets a row in each.
                                List<int> loListUserIds = new List<int>();

                                //-----------------------------------------
                                // Get User Ids for TO
                                //-----------------------------------------
                                loListUserIds = (from x in oMailList.mailInternalUsers
                                                 where x.MAIL_MODE == 0
                                                 select x.USER_ID).Distinct().ToList();

                                // An empty group skips the database call entirely.
                                if (loListUserIds.Count > 0)
                                {
                                    loDsResult = new DataSet();
                                    loListParams = new List<string>();
                                    // The distinct ids become a single comma-separated parameter.
                                    // For example, users 5, 7 and 5 in mode 0 give the string
                                    // "5,7".
                                    loListParams.Add(String.Join(",", loListUserIds.Select(x => x)));
                                    // The lookup resolves user ids to login names. Recipient rows
                                    // are built from the rows it returns, not from the input list.
                                    loDsResult = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Excavator, (int)SQLQueryIndex.GetUserDetails, loListParams));

                                    if (loDsResult != null && loDsResult.Tables.Count > 0)
                                    {
                                        // One recipient row is added per returned row. An id that
                                        // the query does not return produces no recipient.
                                        for (int lnJ = 0; lnJ < loDsResult.Tables[0].Rows.Count; lnJ++)
                                        {
                                            loDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            loDr["PROCESS_ID"] = lnPId;
                                            loDr["LOGIN_NAME"] = loDsResult.Tables[0].Rows[lnJ]["LOGIN_NAME"].ToString();
                                            loDr["MAIL_MODE"] = 0;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(loDr);
                                        }
                                    }
                                }

                                //-----------------------------------------
                                // Get User Ids for CC
                                //-----------------------------------------
                                loListUserIds = new List<int>();
                                // Same lookup as the TO pass, but limited to MAIL_MODE 1. Its rows
                                // are stored with mode 1.
                                loListUserIds = (from x in oMailList.mailInternalUsers
                                                 where x.MAIL_MODE == 1
                                                 select x.USER_ID).Distinct().ToList();

                                if (loListUserIds.Count > 0)
                                {
                                    loDsResult = new DataSet();
                                    loListParams = new List<string>();
                                    loListParams.Add(String.Join(",", loListUserIds.Select(x => x)));
                                    loDsResult = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Excavator, (int)SQLQueryIndex.GetUserDetails, loListParams));

                                    if (loDsResult != null && loDsResult.Tables.Count > 0)
                                    {
                                        for (int lnJ = 0; lnJ < loDsResult.Tables[0].Rows.Count; lnJ++)
                                        {
                                            loDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            loDr["PROCESS_ID"] = lnPId;
                                            loDr["LOGIN_NAME"] = loDsResult.Tables[0].Rows[lnJ]["LOGIN_NAME"].ToString();
                                            loDr["MAIL_MODE"] = 1;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(loDr);
                                        }
                                    }
                                }

                                //-----------------------------------------
                                // Get User Ids for BCC
                                //-----------------------------------------
                                loListUserIds = new List<int>();
                                // Same lookup as the TO pass, but limited to MAIL_MODE 2. Its rows
                                // are stored with mode 2.
                                loListUserIds = (from x in oMailList.mailInternalUsers
                                                 where x.MAIL_MODE == 2
                                                 select x.USER_ID).Distinct().ToList();

                                if (loListUserIds.Count > 0)
                                {
                                    loDsResult = new DataSet();
                                    loListParams = new List<string>();
                                    loListParams.Add(String.Join(",", loListUserIds.Select(x => x)));
                                    loDsResult = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Excavator, (int)SQLQueryIndex.GetUserDetails, loListParams));

                                    if (loDsResult != null && loDsResult.Tables.Count > 0)
                                    {
                                        for (int lnJ = 0; lnJ < loDsResult.Tables[0].Rows.Count; lnJ++)
                                        {
                                            loDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            loDr["PROCESS_ID"] = lnPId;
                                            loDr["LOGIN_NAME"] = loDsResult.Tables[0].Rows[lnJ]["LOGIN_NAME"].ToString();
                                            loDr["MAIL_MODE"] = 2;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(loDr);
                                        }
                                    }
                                }
                            }

                            // External addresses are added whether or not any internal users were
                            // present. They need no database lookup because the address itself is
                            // stored.
                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {
                                List<string> loListEmails = new List<string>();

                                //-----------------------------------------
                                // To External Users
                                //-----------------------------------------
                                loListEmails = (from x in oMailList.mailExternalUsers
                                                where x.MAIL_MODE == 0
                                                select x.EXTERNAL_EMAIL_ID).Distinct().ToList();

                                // Distinct uses the default string comparer, which is
                                // case-sensitive. For example, "A@x" and "a@x" would give two
                                // rows.
                                for (int j = 0; j < loListEmails.Count; j++)
                                {
                                    loDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    loDr["PROCESS_ID"] = lnPId;
                                    loDr["EXTERNAL_MAIL_ID"] = loListEmails[j];
                                    loDr["MAIL_MODE"] = 0;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(loDr);
                                }

                                //-----------------------------------------
                                // Get CC External
                                //-----------------------------------------
                                loListEmails = new List<string>();
                                loListEmails = (from x in oMailList.mailExternalUsers
                                                where x.MAIL_MODE == 1
                                                select x.EXTERNAL_EMAIL_ID).Distinct().ToList();

                                for (int j = 0; j < loListEmails.Count; j++)
                                {
                                    loDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    loDr["PROCESS_ID"] = lnPId;
                                    loDr["EXTERNAL_MAIL_ID"] = loListEmails[j];
                                    loDr["MAIL_MODE"] = 1;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(loDr);
                                }

                                //-----------------------------------------
                                // Get BCC External
                                //-----------------------------------------
                                loListEmails = new List<string>();
                                loListEmails = (from x in oMailList.mailExternalUsers
                                                where x.MAIL_MODE == 2
                                                select x.EXTERNAL_EMAIL_ID).Distinct().ToList();

                                for (int j = 0; j < loListEmails.Count; j++)
                                {
                                    loDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    loDr["PROCESS_ID"] = lnPId;
                                    loDr["EXTERNAL_MAIL_ID"] = loListEmails[j];
                                    loDr["MAIL_MODE"] = 2;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(loDr);
                                }
                            }
                        }

                        // Reached only after the main row and all recipient rows are in place, or
                        // when content type is not 1.
                        break;

                    default:
                        break;
                }

                // Success means the schema is filled in. This method does not send any mail
                // itself.
                loReturnCode = CEnumerator.ReturnCode.Success;
                return loReturnCode;
            }
            catch (Exception oEx)
            {
                // The exception text becomes a message parameter. Rows added before the exception
                // stay in oDsMailSchema, and the method returns Failure.
                loCMsgParams = new List<string>();
                loCMsgParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NotifyMail, 1, loCMsgParams, 1));
                return loReturnCode;
            }
            finally
            {
                // Runs on every path, including the validation returns and the catch, so the exit
                // diagnostic always pairs with the entry call.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiag = null;
                loCMsgParams = null;
                loListParams = null;
            }
        }

        #endregion
    }
}
