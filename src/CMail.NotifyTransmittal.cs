/*
 * Builds the rows of an outgoing transmittal notification mail into a mail schema dataset that the
 * caller passes in by reference. The request is checked first. Only the NotificationTransmittal
 * sub-operation with CUSTOM content is built, and only when a mail template is configured for the
 * notification. In that case GetConfiguredMail renders the subject and body, one INPUT_MAIN row is
 * added, and then internal and external recipient rows are added for each of TO, CC and BCC.
 * Failures are reported through moBaton.Messages together with a Failed return, and diagnostics
 * entry and exit calls bracket the whole run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract.Mail;
using Wrench_MessageBank;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMail
    {
        /// <summary>
        /// Returns Success once the try block finishes, including the cases where it adds no rows
        /// at all. Returns Failed on invalid input, on a failed template render, or on any
        /// exception. Rows are appended to the tables of oDsMailSchema, which the caller keeps.
        /// </summary>
        private CEnumerator.ReturnCode NotifyTransmittal(MailList oMailList, ref DataSet oDsMailSchema)
        {
            // The entry call in the try block and the exit call in the finally block bracket every
            // path, including the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            List<string> asArgs = new List<string>();
            List<string> asAckMailIds = new List<string>();

            CEnumerator.Transmittal.MailSubOperations eSubOperation;
            // Holds the request's OPERATION_ID, which is copied into INPUT_MAIN unchanged.
            int iInterchangeType = -1;

            string sSubject = string.Empty;
            string sMessage = string.Empty;
            // The default of 1 is replaced by the request's PROCESS_ID before any row is written.
            int iProcessId = 1;
            DataRow oInputMain = null;
            List<int> oSubObjectIds = null;
            // Stays -1 unless GetFieldValue sets it. The check further down only proceeds on a
            // positive id.
            int iMailTemplateId = -1;
            List<int> oIdocIds = new List<int>();

            // Set to Success only as the last step of the try block, so early returns and
            // exceptions both leave Failed.
            CEnumerator.ReturnCode eMailReturn = CEnumerator.ReturnCode.Failed;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchEntry);

                oDBManager = new CDBManager(ref moBaton);

                CUtility oUtility = new CUtility(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                DataSet oDSTemp = null;

                // Rejects a request with no header, no OBJECT_ID entries, or a SUB_OPERATION_ID
                // below 1. Only the first OBJECT_ID is used later.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, Messages.INVALID_REQUEST, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null);
                    return CEnumerator.ReturnCode.Failed;
                }

                // A CUSTOM mail needs at least one recipient. Either an internal or an external
                // list with entries is enough to pass this check.
                if (oMailList.mailHeader.CONTENT_TYPE == (int)WrenchContentType.CUSTOM && (oMailList.mailInternalUsers == null || oMailList.mailInternalUsers.Count == 0) &&
                    (oMailList.mailExternalUsers == null || oMailList.mailExternalUsers.Count == 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, Messages.INVALID_REQUEST, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null);
                    return CEnumerator.ReturnCode.Failed;
                }

                // Every row written below carries this PROCESS_ID, which ties the recipient rows
                // to their INPUT_MAIN row.
                iProcessId = oMailList.PROCESS_ID.Value;

                iInterchangeType = oMailList.mailHeader.OPERATION_ID;
                // Casts the raw integer to the enum. A value that matches no branch below simply
                // adds no rows and still ends in Success.
                eSubOperation = (CEnumerator.Transmittal.MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID;

                //TRANSMITTAL NOTIFICATIONS
                if (eSubOperation == CEnumerator.Transmittal.MailSubOperations.NotificationTransmittal)
                {
                    // Content types other than CUSTOM fall through to Success without adding any
                    // rows.
                    if (oMailList.mailHeader.CONTENT_TYPE == (int)WrenchContentType.CUSTOM)
                    {
                        // Loads the notification input schema into oDsMailSchema. The INPUT_MAIN
                        // and recipient tables used below are read from this dataset after the
                        // call.
                        GetInputSchema(CEnumerator.Mail.Operations.Notification, ref oDsMailSchema);

                        DataSet oDSMailRecipients = new DataSet();

                        // Builds a single equality filter, NOTIFICATION_ID = first OBJECT_ID,
                        // which is used to read the MAIL_TEMPLATE_ID from NOTIFICATION_CONFIG.
                        CSQLManager.MakeParm(ref oDSMailRecipients, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.INTEGER, $"{oMailList.mailHeader.OBJECT_ID[0]}", CEnumerator.DBManager.DBOperators.Equals);
                        oDBManager.GetFieldValue("NOTIFICATION_CONFIG", "MAIL_TEMPLATE_ID", ref iMailTemplateId, oDSMailRecipients);

                        // With no positive template id, nothing is built and the method still
                        // returns Success.
                        if (iMailTemplateId > 0)
                        {
                            // IDOC_IDS is optional. Each entry is converted with Convert.ToInt32,
                            // so a non-numeric entry throws and ends in the catch block.
                            if (oMailList.mailHeader.ADDITIONAL_INFORMATION != null && oMailList.mailHeader.ADDITIONAL_INFORMATION.Count > 0 && oMailList.mailHeader.ADDITIONAL_INFORMATION.ContainsKey("IDOC_IDS"))
                                oIdocIds = oMailList.mailHeader.ADDITIONAL_INFORMATION["IDOC_IDS"].Select(x => Convert.ToInt32(x)).ToList();

                            // Renders the subject and body from the template for the Mail object
                            // type and the first SUB_OBJECT_ID. A Failed render returns at once,
                            // and the finally block still runs.
                            if (GetConfiguredMail(iMailTemplateId, CEnumerator.Objects.Mail, Convert.ToInt32(oMailList.mailHeader.SUB_OBJECT_ID[0]), oIdocIds, ref sSubject, ref sMessage, null) == CEnumerator.ReturnCode.Failed)
                                return CEnumerator.ReturnCode.Failed;

                            // The HTML signature with the current user's name is appended after
                            // rendering, so it follows the template text.
                            sMessage += $"<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>{moBaton.sUserName}</div>";

                            // Exactly one INPUT_MAIN row is created per call. The variable is
                            // reused afterwards for the recipient rows.
                            oInputMain = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();

                            oInputMain[CEnumerator.Mail.SchemaCols.PROCESS_ID.ToString()] = iProcessId;
                            oInputMain[CEnumerator.Mail.SchemaCols.SUBJECT.ToString()] = sSubject;
                            oInputMain[CEnumerator.Mail.SchemaCols.MESSAGE.ToString()] = sMessage;
                            oInputMain[CEnumerator.Mail.SchemaCols.OPERATION_ID.ToString()] = iInterchangeType;
                            oInputMain[CEnumerator.Mail.SchemaCols.SUB_OPERATION_ID.ToString()] = (int)eSubOperation;
                            // Priority is always written as 0.
                            oInputMain[CEnumerator.Mail.SchemaCols.PRIORITY.ToString()] = 0;
                            // The OBJECT_ID column receives the first SUB_OBJECT_ID, not the
                            // OBJECT_ID used for the template lookup, and the object type is fixed
                            // to Mail.
                            oInputMain[CEnumerator.Mail.SchemaCols.OBJECT_ID.ToString()] = oMailList.mailHeader.SUB_OBJECT_ID[0];
                            oInputMain[CEnumerator.Mail.SchemaCols.OBJECT_TYPE.ToString()] = (int)CEnumerator.Objects.Mail;
                            oInputMain[CEnumerator.Mail.SchemaCols.EXT_MAIL_TYPE.ToString()] = oMailList.mailHeader.EXT_MAIL_TYPE;

                            // The main row is added before any recipient rows.
                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oInputMain);

                            // Internal users are handled per mail mode. Each mode runs its own
                            // lookup and writes rows tagged with that mode.
                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                // TO
                                oSubObjectIds = new List<int>();
                                // Keeps the distinct user ids marked TO. For example, TO entries
                                // for users 5, 5 and 7 give the list 5, 7.
                                oSubObjectIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Objects.TO).Select(x => x.USER_ID).Distinct().ToList();

                                if (oSubObjectIds.Count > 0)
                                {
                                    oDSTemp = new DataSet();
                                    asArgs = new List<string>();
                                    // The ids are joined into one comma-separated argument, so
                                    // users 5 and 7 become the single string "5,7" passed to the
                                    // query.
                                    asArgs.Add(string.Join(",", oSubObjectIds.ToList()));

                                    // A single query per mode resolves the ids. Only the first
                                    // result table is read, and each of its rows becomes one
                                    // recipient row holding its LOGIN_NAME.
                                    oDSTemp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DBMgr, SQLQueries.GetInternalEmailAddresses, asArgs), false);

                                    // A null result, or a result with no tables, adds no TO rows
                                    // and is not reported.
                                    if (oDSTemp != null && oDSTemp.Tables.Count > 0)
                                    {
                                        for (int iLoop = 0; iLoop < oDSTemp.Tables[0].Rows.Count; iLoop++)
                                        {
                                            oInputMain = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();

                                            oInputMain[CEnumerator.Mail.SchemaCols.PROCESS_ID.ToString()] = iProcessId;
                                            oInputMain[CEnumerator.Mail.SchemaCols.LOGIN_NAME.ToString()] = oDSTemp.Tables[0].Rows[iLoop]["LOGIN_NAME"].ToString();
                                            // The mail mode comes from the branch being processed,
                                            // not from the query result.
                                            oInputMain[CEnumerator.Mail.SchemaCols.MAIL_MODE.ToString()] = (int)CEnumerator.Objects.TO;

                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oInputMain);
                                        }
                                    }
                                }

                                // CC
                                oSubObjectIds = new List<int>();
                                // Same steps for CC. A user listed under both TO and CC gets a row
                                // in each mode, because Distinct only removes repeats within one
                                // mode.
                                oSubObjectIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Objects.CC).Select(x => x.USER_ID).Distinct().ToList();

                                if (oSubObjectIds.Count > 0)
                                {
                                    oDSTemp = new DataSet();
                                    asArgs = new List<string>();
                                    asArgs.Add(string.Join(",", oSubObjectIds.ToList()));

                                    oDSTemp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DBMgr, SQLQueries.GetInternalEmailAddresses, asArgs), false);

                                    if (oDSTemp != null && oDSTemp.Tables.Count > 0)
                                    {
                                        for (int iLoop = 0; iLoop < oDSTemp.Tables[0].Rows.Count; iLoop++)
                                        {
                                            oInputMain = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();

                                            oInputMain[CEnumerator.Mail.SchemaCols.PROCESS_ID.ToString()] = iProcessId;
                                            oInputMain[CEnumerator.Mail.SchemaCols.LOGIN_NAME.ToString()] = oDSTemp.Tables[0].Rows[iLoop]["LOGIN_NAME"].ToString();
                                            oInputMain[CEnumerator.Mail.SchemaCols.MAIL_MODE.ToString()] = (int)CEnumerator.Objects.CC;

                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oInputMain);
                                        }
                                    }
                                }

                                // BCC
                                oSubObjectIds = new List<int>();
                                // Same steps for BCC, written into the same internal recipient
                                // table.
                                oSubObjectIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Objects.BCC).Select(x => x.USER_ID).Distinct().ToList();

                                if (oSubObjectIds.Count > 0)
                                {
                                    oDSTemp = new DataSet();
                                    asArgs = new List<string>();
                                    asArgs.Add(string.Join(",", oSubObjectIds.ToList()));

                                    oDSTemp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DBMgr, SQLQueries.GetInternalEmailAddresses, asArgs), false);

                                    if (oDSTemp != null && oDSTemp.Tables.Count > 0)
                                    {
                                        for (int iLoop = 0; iLoop < oDSTemp.Tables[0].Rows.Count; iLoop++)
                                        {
                                            oInputMain = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();

                                            oInputMain[CEnumerator.Mail.SchemaCols.PROCESS_ID.ToString()] = iProcessId;
                                            oInputMain[CEnumerator.Mail.SchemaCols.LOGIN_NAME.ToString()] = oDSTemp.Tables[0].Rows[iLoop]["LOGIN_NAME"].ToString();
                                            oInputMain[CEnumerator.Mail.SchemaCols.MAIL_MODE.ToString()] = (int)CEnumerator.Objects.BCC;

                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oInputMain);
                                        }
                                    }
                                }
                            }

                            // External Mailids
                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {
                                // TO
                                asAckMailIds = new List<string>();
                                // External addresses need no lookup. Repeats within one mode are
                                // dropped with the default string comparison, which is
                                // case-sensitive, so two addresses that differ only in letter case
                                // both stay.
                                asAckMailIds = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Objects.TO).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();

                                for (int iLoop = 0; iLoop < asAckMailIds.Count; iLoop++)
                                {
                                    oInputMain = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();

                                    oInputMain[CEnumerator.Mail.SchemaCols.PROCESS_ID.ToString()] = iProcessId;
                                    // The address is stored exactly as it was supplied in the
                                    // request.
                                    oInputMain[CEnumerator.Mail.SchemaCols.EXTERNAL_MAIL_ID.ToString()] = asAckMailIds[iLoop];
                                    oInputMain[CEnumerator.Mail.SchemaCols.MAIL_MODE.ToString()] = (int)CEnumerator.Objects.TO;

                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oInputMain);
                                }

                                // CC
                                asAckMailIds = new List<string>();
                                // Same pattern for external CC addresses.
                                asAckMailIds = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Objects.CC).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();

                                for (int iLoop = 0; iLoop < asAckMailIds.Count; iLoop++)
                                {
                                    oInputMain = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();

                                    oInputMain[CEnumerator.Mail.SchemaCols.PROCESS_ID.ToString()] = iProcessId;
                                    oInputMain[CEnumerator.Mail.SchemaCols.EXTERNAL_MAIL_ID.ToString()] = asAckMailIds[iLoop];
                                    oInputMain[CEnumerator.Mail.SchemaCols.MAIL_MODE.ToString()] = (int)CEnumerator.Objects.CC;

                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oInputMain);
                                }

                                // BCC
                                asAckMailIds = new List<string>();
                                // Same pattern for external BCC addresses.
                                asAckMailIds = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == (int)CEnumerator.Objects.BCC).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();

                                for (int iLoop = 0; iLoop < asAckMailIds.Count; iLoop++)
                                {
                                    oInputMain = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();

                                    oInputMain[CEnumerator.Mail.SchemaCols.PROCESS_ID.ToString()] = iProcessId;
                                    oInputMain[CEnumerator.Mail.SchemaCols.EXTERNAL_MAIL_ID.ToString()] = asAckMailIds[iLoop];
                                    oInputMain[CEnumerator.Mail.SchemaCols.MAIL_MODE.ToString()] = (int)CEnumerator.Objects.BCC;

                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oInputMain);
                                }
                            }
                        }
                    }
                }

                // Also reached when the branches above were skipped, so Success does not by itself
                // mean that rows were added.
                eMailReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any exception, including a failed conversion above, is turned
                // into a METHOD_FAILURE message carrying ex.Message. The return value stays
                // Failed.
                asArgs = new List<string>();
                // The exception text becomes the single argument of the METHOD_FAILURE message.
                asArgs.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, Messages.METHOD_FAILURE, asArgs), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null);
            }

            finally
            {
                // Runs on every path, including the early returns inside the try block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchExit);

                oDiagnostics = null;
                asArgs = null;
                asAckMailIds = null;
            }

            // Success only when the try block reached its last statement; Failed otherwise.
            return eMailReturn;
        }
    }
}
