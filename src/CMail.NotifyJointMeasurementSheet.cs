/*
 * Builds the mail request for a joint measurement sheet notification by filling the tables of a
 * mail schema DataSet that the caller passes by reference. The MailList is checked first; then,
 * for either of the two known sub-operations with content type 1, one INPUT_MAIN row is written
 * with the default subject and body. Recipient rows follow: internal user IDs are turned into
 * login names by a database query for each mail mode (0, 1 and 2), and external addresses are
 * copied straight into their own table. Both sub-operation branches run the same steps and differ
 * only in the SUB_OPERATION_ID they record. Failures are reported through moBaton.Messages and an
 * error return code, and diagnostics bracket the whole run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Wrench_DataContract;
using Wrench_DataContract.Mail;
using System.Net.Mail;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CMail
    {
        /// <summary>
        /// Fills oDsMailSchema and returns Successful only when the switch finishes without an
        /// early return or exception. It returns SetDefaultToAllErrors when validation fails, when
        /// GetDefaultMail fails, or when an exception is caught. oDsMailSchema is passed by ref to
        /// GetInputSchema, so the tables the rows are added to are those present after that call.
        /// </summary>
        private CEnumerator.ReturnCode NotifyJointMeasurementSheet(MailList oMailList, ref DataSet oDsMailSchema) 
        {
            // Started at the top of the try block and finished in the finally block, so the finish
            // trigger also fires on each early return.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> olsErrorMessage = new List<string>();
            List<string> olsQueryParameters = new List<string>();
            // Stays at the error default until the switch completes. An early return or a caught
            // exception therefore reports failure without further assignment.
            CEnumerator.ReturnCode enRetCode = CEnumerator.ReturnCode.SetDefaultToAllErrors;
            // nProcessId's initial value of 1 is overwritten from oMailList.PROCESS_ID before any
            // row is written.
            Int32 nOperation = -1,
                  nProcessId = 1;
            String strMailSubject = String.Empty, strMailBody = String.Empty;
            DataRow oDr = null;
            DataSet odsTemp = null;
            CEnumerator.JointMeasurementSheet.MailSubOperations enSubOperation;
            List<string> olsExternalEmail;

            try 
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartTofinish);
                oDBManager = new CDBManager(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                // Created here but not read later in the method.
                DataSet odsJMSMailData = new DataSet();

                List<Int32> olnRecipients = new List<Int32>();
                // Rejects a missing list, header or OBJECT_ID list, an empty OBJECT_ID list, or a
                // SUB_OPERATION_ID below 1. For example, a header with SUB_OPERATION_ID 0 ends
                // here with an error message and oDsMailSchema untouched.
                if (null == oMailList || null == oMailList.mailHeader || null == oMailList.mailHeader.OBJECT_ID ||
                    0 == oMailList.mailHeader.OBJECT_ID.Count || 1 > oMailList.mailHeader.SUB_OPERATION_ID)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2, null, 1),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return CEnumerator.ReturnCode.SetDefaultToAllErrors;
                }
                else if (1 == oMailList.mailHeader?.CONTENT_TYPE)
                {
                    // For content type 1 at least one recipient is required, internal or external.
                    // The error is returned only when both lists are null or empty, so a request
                    // with only external recipients passes. Other content types skip this check.
                    if (null == oMailList.mailInternalUsers || 0 == oMailList.mailInternalUsers.Count)
                    {
                        if (null == oMailList.mailExternalUsers || 0 == oMailList.mailExternalUsers.Count)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 2, null, 1),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            return enRetCode;
                        }
                    }
                }

                // Stamped into the PROCESS_ID column of every row added below, which ties the main
                // row to its recipient rows.
                nProcessId = oMailList.PROCESS_ID.Value;
                nOperation = oMailList.mailHeader.OPERATION_ID;
                // The integer is cast without a range check. A value that matches neither case
                // falls to default, adds no rows and still returns Successful.
                enSubOperation = (CEnumerator.JointMeasurementSheet.MailSubOperations)(oMailList.mailHeader.SUB_OPERATION_ID);
                switch (enSubOperation)
                {
                    case CEnumerator.JointMeasurementSheet.MailSubOperations.JMSMailBasic:
                        // With any other content type this branch adds nothing and breaks, and the
                        // method still reports success.
                        if (1 == oMailList.mailHeader.CONTENT_TYPE)
                        {
                            // The schema must be in place before NewRow is called on INPUT_MAIN
                            // and the recipient tables below.
                            GetInputSchema(CEnumerator.Mail.Operations.NotifyUsers, ref oDsMailSchema);
                            #region Since no key fields are send, default mail is returned.
                            // The subject and body come only from GetDefaultMail. If it fails, the
                            // method returns before any row is added, though the schema may
                            // already have been loaded.
                            if (CEnumerator.ReturnCode.SetDefaultToAllErrors == GetDefaultMail(oMailList.mailHeader, ref strMailSubject, ref strMailBody))
                                return enRetCode;
                            #endregion
                            // Exactly one main row is written per call.
                            oDr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                            oDr["PROCESS_ID"] = nProcessId;
                            oDr["SUBJECT"] = strMailSubject;
                            oDr["MESSAGE"] = strMailBody;
                            oDr["OPERATION_ID"] = nOperation;
                            oDr["SUB_OPERATION_ID"] = (Int32)enSubOperation;
                            oDr["PRIORITY"] = 0;
                            // Only the first object ID is used. With OBJECT_ID [42, 57], the row
                            // gets 42 and 57 is ignored.
                            oDr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                            oDr["OBJECT_TYPE"] = (Int32)CEnumerator.Object.JMS;
                            // Copied from the header unchanged.
                            oDr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oDr);

                            #region Internal Users
                            // Internal recipients are resolved in three passes, one per MAIL_MODE,
                            // and each pass queries the database separately.
                            if (null != oMailList.mailInternalUsers && 0 < oMailList.mailInternalUsers.Count)
                            {
                                #region Populating The To recipients
                                olnRecipients = new List<Int32>();
                                // Selects distinct user IDs with mode 0. For users (5,0), (5,0),
                                // (7,1), this yields [5] here and [7] in the mode 1 pass.
                                olnRecipients = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 0)
                                    .Select(x => x.USER_ID).Distinct().ToList();
                                if (0 < olnRecipients.Count)
                                {
                                    odsTemp = new DataSet();
                                    olsQueryParameters = new List<string>();
                                    // All IDs travel as one comma-joined parameter, so [5, 9]
                                    // becomes the single string "5,9" for the login-name query.
                                    olsQueryParameters.Add(string.Join(",", olnRecipients.Distinct().ToList()));
                                    // The query result, not the input count, decides how many rows
                                    // are added. An ID with no matching login produces no row.
                                    odsTemp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.LOGIN,
                                                           (Int32)CEnumerator.Login.SQLs.GetLoginNameByUserIds,
                                                           olsQueryParameters), false);
                                    // Only the first table of the result is read. A null result or
                                    // one with no tables adds nothing for this mode.
                                    if (null != odsTemp && 1 <= odsTemp.Tables.Count)
                                    {
                                        for (int i = 0; i < odsTemp.Tables[0].Rows.Count; i++)
                                        {
                                            oDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oDr["PROCESS_ID"] = nProcessId;
                                            // ToString means a DBNull login name is stored as an
                                            // empty string rather than throwing.
                                            oDr["LOGIN_NAME"] = odsTemp.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            // Mode 0 is written as a constant, matching the filter
                                            // above.
                                            oDr["MAIL_MODE"] = 0;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDr);
                                        }
                                    }
                                }
                                #endregion

                                #region Populating The CC recipients
                                // Same lookup as the mode 0 pass, restricted to mode 1 users.
                                olnRecipients = new List<Int32>();
                                olnRecipients = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 1)
                                    .Select(x => x.USER_ID).Distinct().ToList();
                                if (0 < olnRecipients.Count)
                                {
                                    odsTemp = new DataSet();
                                    olsQueryParameters = new List<string>();
                                    olsQueryParameters.Add(string.Join(",", olnRecipients.Distinct().ToList()));
                                    odsTemp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.LOGIN,
                                                           (Int32)CEnumerator.Login.SQLs.GetLoginNameByUserIds,
                                                           olsQueryParameters), false);
                                    if (null != odsTemp && 1 <= odsTemp.Tables.Count)
                                    {
                                        for (int i = 0; i < odsTemp.Tables[0].Rows.Count; i++)
                                        {
                                            oDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oDr["PROCESS_ID"] = nProcessId;
                                            oDr["LOGIN_NAME"] = odsTemp.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDr["MAIL_MODE"] = 1;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDr);
                                        }
                                    }
                                }
                                #endregion

                                #region Populating The BCC recipients
                                // Same lookup again, restricted to mode 2 users.
                                olnRecipients = new List<Int32>();
                                olnRecipients = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 2)
                                    .Select(x => x.USER_ID).Distinct().ToList();
                                if (0 < olnRecipients.Count)
                                {
                                    odsTemp = new DataSet();
                                    olsQueryParameters = new List<string>();
                                    olsQueryParameters.Add(string.Join(",", olnRecipients.Distinct().ToList()));
                                    odsTemp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.LOGIN,
                                                           (Int32)CEnumerator.Login.SQLs.GetLoginNameByUserIds,
                                                           olsQueryParameters), false);
                                    if (null != odsTemp && 1 <= odsTemp.Tables.Count)
                                    {
                                        for (int i = 0; i < odsTemp.Tables[0].Rows.Count; i++)
                                        {
                                            oDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oDr["PROCESS_ID"] = nProcessId;
                                            oDr["LOGIN_NAME"] = odsTemp.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDr["MAIL_MODE"] = 2;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDr);
                                        }
                                    }
                                }
                                #endregion
                            }
                            #endregion

                            #region External Users
                            // External recipients need no database lookup. Their addresses are
                            // copied as given, one row per distinct address per mode.
                            if (null != oMailList.mailExternalUsers && 0 < oMailList.mailExternalUsers.Count)
                            {
                                #region Populating The To recipients External
                                olsExternalEmail = new List<string>();
                                // Distinct on strings compares by exact value, so two addresses
                                // that differ only in letter case both produce rows.
                                olsExternalEmail = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 0)
                                   .Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                // No format check is made here. An empty or null address is
                                // written as it is.
                                for (int i = 0; i < olsExternalEmail.Count; i++)
                                {
                                    oDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oDr["PROCESS_ID"] = nProcessId;
                                    oDr["EXTERNAL_MAIL_ID"] = olsExternalEmail[i];
                                    oDr["MAIL_MODE"] = 0;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDr);
                                }
                                #endregion

                                #region Populating The CC recipients External
                                // Same copy for mode 1 external addresses.
                                olsExternalEmail = new List<string>();
                                olsExternalEmail = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 1)
                                   .Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < olsExternalEmail.Count; i++)
                                {
                                    oDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oDr["PROCESS_ID"] = nProcessId;
                                    oDr["EXTERNAL_MAIL_ID"] = olsExternalEmail[i];
                                    oDr["MAIL_MODE"] = 1;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDr);
                                }
                                #endregion

                                #region Populating The BCC recipients External
                                // Same copy for mode 2 external addresses.
                                olsExternalEmail = new List<string>();
                                olsExternalEmail = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 2)
                                   .Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < olsExternalEmail.Count; i++)
                                {
                                    oDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oDr["PROCESS_ID"] = nProcessId;
                                    oDr["EXTERNAL_MAIL_ID"] = olsExternalEmail[i];
                                    oDr["MAIL_MODE"] = 2;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDr);
                                }
                                #endregion
                            }
                            #endregion
                        }
                        break;

                    // Repeats the JMSMailBasic steps. The only difference in output is the
                    // SUB_OPERATION_ID taken from enSubOperation, so a change to one branch
                    // usually has to be made in both.
                    case CEnumerator.JointMeasurementSheet.MailSubOperations.JMSDefault:
                        // As in the first case, other content types add nothing and still lead to
                        // success.
                        if (1 == oMailList.mailHeader.CONTENT_TYPE)
                        {
                            GetInputSchema(CEnumerator.Mail.Operations.NotifyUsers, ref oDsMailSchema);
                            #region Since no key fields are send, default mail is returned.
                            // A failure here returns before the main row is added, the same as in
                            // the first case.
                            if (CEnumerator.ReturnCode.SetDefaultToAllErrors == GetDefaultMail(oMailList.mailHeader, ref strMailSubject, ref strMailBody))
                                return enRetCode;
                            #endregion
                            oDr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                            oDr["PROCESS_ID"] = nProcessId;
                            oDr["SUBJECT"] = strMailSubject;
                            oDr["MESSAGE"] = strMailBody;
                            oDr["OPERATION_ID"] = nOperation;
                            // Records the JMSDefault value, the only field that differs from the
                            // rows built in the first case.
                            oDr["SUB_OPERATION_ID"] = (Int32)enSubOperation;
                            oDr["PRIORITY"] = 0;
                            // Again only the first object ID is used.
                            oDr["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                            oDr["OBJECT_TYPE"] = (Int32)CEnumerator.Object.JMS;
                            oDr["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oDr);

                            #region Internal Users
                            // Internal recipients for this sub-operation go through the same three
                            // per-mode queries.
                            if (null != oMailList.mailInternalUsers && 0 < oMailList.mailInternalUsers.Count)
                            {
                                #region Populating The To recipients
                                olnRecipients = new List<Int32>();
                                olnRecipients = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 0)
                                    .Select(x => x.USER_ID).Distinct().ToList();
                                if (0 < olnRecipients.Count)
                                {
                                    odsTemp = new DataSet();
                                    olsQueryParameters = new List<string>();
                                    // The IDs are comma-joined into the single query parameter, as
                                    // in the first case.
                                    olsQueryParameters.Add(string.Join(",", olnRecipients.Distinct().ToList()));
                                    odsTemp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.LOGIN,
                                                           (Int32)CEnumerator.Login.SQLs.GetLoginNameByUserIds,
                                                           olsQueryParameters), false);
                                    // Only the first result table is read, and a null or
                                    // table-less result adds no rows.
                                    if (null != odsTemp && 1 <= odsTemp.Tables.Count)
                                    {
                                        for (int i = 0; i < odsTemp.Tables[0].Rows.Count; i++)
                                        {
                                            oDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oDr["PROCESS_ID"] = nProcessId;
                                            oDr["LOGIN_NAME"] = odsTemp.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDr["MAIL_MODE"] = 0;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDr);
                                        }
                                    }
                                }
                                #endregion

                                #region Populating The CC recipients
                                // The mode 1 pass for this sub-operation.
                                olnRecipients = new List<Int32>();
                                olnRecipients = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 1)
                                    .Select(x => x.USER_ID).Distinct().ToList();
                                if (0 < olnRecipients.Count)
                                {
                                    odsTemp = new DataSet();
                                    olsQueryParameters = new List<string>();
                                    olsQueryParameters.Add(string.Join(",", olnRecipients.Distinct().ToList()));
                                    odsTemp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.LOGIN,
                                                           (Int32)CEnumerator.Login.SQLs.GetLoginNameByUserIds,
                                                           olsQueryParameters), false);
                                    if (null != odsTemp && 1 <= odsTemp.Tables.Count)
                                    {
                                        for (int i = 0; i < odsTemp.Tables[0].Rows.Count; i++)
                                        {
                                            oDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oDr["PROCESS_ID"] = nProcessId;
                                            oDr["LOGIN_NAME"] = odsTemp.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDr["MAIL_MODE"] = 1;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDr);
                                        }
                                    }
                                }
                                #endregion

                                #region Populating The BCC recipients
                                // The mode 2 pass for this sub-operation.
                                olnRecipients = new List<Int32>();
                                olnRecipients = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 2)
                                    .Select(x => x.USER_ID).Distinct().ToList();
                                if (0 < olnRecipients.Count)
                                {
                                    odsTemp = new DataSet();
                                    olsQueryParameters = new List<string>();
                                    olsQueryParameters.Add(string.Join(",", olnRecipients.Distinct().ToList()));
                                    odsTemp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.LOGIN,
                                                           (Int32)CEnumerator.Login.SQLs.GetLoginNameByUserIds,
                                                           olsQueryParameters), false);
                                    if (null != odsTemp && 1 <= odsTemp.Tables.Count)
                                    {
                                        for (int i = 0; i < odsTemp.Tables[0].Rows.Count; i++)
                                        {
                                            oDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oDr["PROCESS_ID"] = nProcessId;
                                            oDr["LOGIN_NAME"] = odsTemp.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDr["MAIL_MODE"] = 2;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDr);
                                        }
                                    }
                                }
                                #endregion
                            }
                            #endregion

                            #region External Users
                            // External addresses for this sub-operation are copied without a
                            // lookup, as in the first case.
                            if (null != oMailList.mailExternalUsers && 0 < oMailList.mailExternalUsers.Count)
                            {
                                #region Populating The To recipients External
                                olsExternalEmail = new List<string>();
                                olsExternalEmail = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 0)
                                   .Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < olsExternalEmail.Count; i++)
                                {
                                    oDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oDr["PROCESS_ID"] = nProcessId;
                                    oDr["EXTERNAL_MAIL_ID"] = olsExternalEmail[i];
                                    oDr["MAIL_MODE"] = 0;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDr);
                                }
                                #endregion

                                #region Populating The CC recipients External
                                // Mode 1 external addresses.
                                olsExternalEmail = new List<string>();
                                olsExternalEmail = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 1)
                                   .Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < olsExternalEmail.Count; i++)
                                {
                                    oDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oDr["PROCESS_ID"] = nProcessId;
                                    oDr["EXTERNAL_MAIL_ID"] = olsExternalEmail[i];
                                    oDr["MAIL_MODE"] = 1;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDr);
                                }
                                #endregion

                                #region Populating The BCC recipients External
                                // Mode 2 external addresses.
                                olsExternalEmail = new List<string>();
                                olsExternalEmail = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 2)
                                   .Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < olsExternalEmail.Count; i++)
                                {
                                    oDr = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oDr["PROCESS_ID"] = nProcessId;
                                    oDr["EXTERNAL_MAIL_ID"] = olsExternalEmail[i];
                                    oDr["MAIL_MODE"] = 2;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDr);
                                }
                                #endregion
                            }
                            #endregion
                        }
                        break;
                    // Unmatched sub-operations fall through here without adding rows.
                    default:
                        break;
                }

                // Reached only after the switch finishes. Any rows already added stay in
                // oDsMailSchema even if a later step throws, because the catch does not remove
                // them.
                enRetCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of the mail module's message,
                // which is logged to moBaton as an error. The return code stays at the error
                // default.
                olsErrorMessage = new List<string>();
                olsErrorMessage.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MAIL, 1, olsErrorMessage, 1),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on success, on exception and on every early return inside the try block, so
                // the diagnosis is always closed.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                olsErrorMessage = null;
                olsQueryParameters = null;
            }
            // Reached after normal completion or after the catch block has run.
            return enRetCode;
        }
    }
}
