/*
 * Builds outgoing notification mail for risk-related sub-operations by filling the header and
 * recipient tables of a DataSet the caller passes by reference. NotifyRisk validates the MailList
 * header, branches on SUB_OPERATION_ID and acts only when CONTENT_TYPE is the planned event type.
 * In that case it loads the input schema and takes a subject and body from either a configured
 * template or a default mail. It then writes INPUT_MAIN rows and recipient rows linked to them by
 * a shared PROCESS_ID. Internal recipients arrive as user ids and are resolved to login names by a
 * user query, while external recipients are copied as addresses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Linq;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_DataContract.Mail;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CMail
    {
        /// <summary>
        /// Returns Success whenever the switch finishes without an exception, even when nothing was
        /// written: a content type other than planned, a non-positive template id, or a
        /// sub-operation with no case all produce Success with no new rows. It returns Failed when
        /// the header check fails, when GetConfiguredMail or GetDefaultMail reports
        /// Constants.retFAIL, or when an exception is caught. oDsMailSchema is changed in place, so
        /// any rows added before a later exception stay in it.
        /// </summary>
        private CEnumerator.ReturnCode NotifyRisk(MailList oMailList, ref DataSet oDsMailSchema)
        {
            // Created before the try block so that the finally block can always log the EXIT
            // diagnosis against the same object that logged INVOKE.
            var oDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oParamList = new List<string>();
            List<string> oExecuteSqlList = new List<string>();
            List<string> oSQLList = new List<string>();
            // Starts as Failed and is set to Success only as the last statement of the try block,
            // so every early return and every caught exception leaves the caller with Failed.
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.Failed;
            // Holds the header's OPERATION_ID and is copied unchanged into the OPERATION_ID column
            // of every INPUT_MAIN row this method writes.
            int mnOperationId = -1;
            string subject = string.Empty, message = string.Empty;
            // Default of 1 is replaced by the list's PROCESS_ID once validation passes; in the
            // action-item branch it is then reshaped and incremented per mail.
            int processId = 1;
            DataRow oDataRow = null;
            string result = string.Empty;
            DataSet oDataSet = null;
            string[] loginNameList = new string[2];
            CEnumerator.Risk.MailSubOperations operation;
            List<int> userIds=null;
            List<string> loginNames = null;
            // Starts as Constants.retFAIL, and a template branch continues only when the
            // NOTIFICATION_CONFIG lookup leaves a positive id in it.
            int templateId = Constants.retFAIL;
            DataSet oDsMailTemplateId = null;
            try
            {
                // Logs entry first; the matching EXIT call sits in the finally block, so the two
                // are paired on every path out of the method.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.INVOKE);
                oDBManager = new CDBManager(ref this.moBaton);
                CUtility oUtility = new CUtility(ref this.moBaton);
                CTools oTools = new CTools(ref this.moBaton);
                DataSet oDsRiskHeader = new DataSet();
                List<int> userIdList = new List<int>();

                // Every branch reads OBJECT_ID[0], so at least one object id is required; a null
                // list, null header, empty OBJECT_ID or a SUB_OPERATION_ID below 1 adds the
                // required-info message and returns Failed. Because this return is inside the try
                // block, the finally block still logs EXIT.
                if (oMailList == null || oMailList.mailHeader==null ||
                    oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID<1)
                {
                    // The message goes onto moBaton.Messages, which is how this method reports
                    // problems to its caller alongside the return code.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MAIL, (int)CEnumerator.Message.BIZLOGIC_RISK_ID_REQUIRED_INFO));
                    return retVal;
                }

                // This value is written to PROCESS_ID on the header row and on each recipient row
                // of the same mail, which is what links recipients to their header.
                processId = (int)oMailList.PROCESS_ID;

                mnOperationId = oMailList.mailHeader.OPERATION_ID;
                // The integer is cast straight to the enum; a value that matches no case below
                // skips the switch and still ends in Success.
                operation = (CEnumerator.Risk.MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID;

                // The two CHMP event cases build one mail from a configured template, the five
                // dossier cases build one mail from the default content, and the workshop
                // action-item case builds up to three separate mails for owner, actionee and
                // notify recipients.
                switch (operation)
                {
                    case CEnumerator.Risk.MailSubOperations.MAIL_SUB_OPERATION_RISK_CHMP_EVENT_PROPOSAL:

                        // Only planned-event content is mailed; any other CONTENT_TYPE leaves
                        // oDsMailSchema untouched while the method still reports Success.
                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Dossier.Submission.EventType.EVENT_TYPE_PLANNED)
                        {
                            // Has to run before the NewRow calls below, which look up INPUT_MAIN
                            // and the recipient tables by name in the DataSet it receives by ref.
                            GetInputSchema(CEnumerator.Mail.Operations.MAIL_OPERATION_APPLICATION, ref oDsMailSchema);

                            //Fetch configured mail template
                            oDsMailTemplateId = new DataSet();
                            // OBJECT_ID[0] is used here as the NOTIFICATION_ID filter value,
                            // passed as an INT with an equals operator, to find which template is
                            // configured for this notification.
                            CSQLManager.MakeParm(ref oDsMailTemplateId, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.INT, oMailList.mailHeader.OBJECT_ID[0].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // Reads MAIL_TEMPLATE_ID from NOTIFICATION_CONFIG into templateId by
                            // ref, using the filter built just above.
                            oDBManager.GetFieldValue<int>("NOTIFICATION_CONFIG", "MAIL_TEMPLATE_ID", ref templateId, oDsMailTemplateId);
                            // A non-positive id skips the whole mail, with no header and no
                            // recipients, and the method still returns Success.
                            if (templateId > 0)
                            {
                                // Fills subject and message from the template for a CHMP_EVENT,
                                // given OBJECT_ID[0] and the SUB_OBJECT_ID list. If it reports
                                // failure, the method returns Failed before any row is added for
                                // this mail, although GetInputSchema has already run.
                                if ((int)GetConfiguredMail(templateId, CEnumerator.Objects.CHMP_EVENT,
                                           oMailList.mailHeader.OBJECT_ID[0], oMailList.mailHeader.SUB_OBJECT_ID, ref subject,
                                           ref message) == Constants.retFAIL)
                                {
                                    return retVal;
                                }
                                // Append Regards Section : ANI00014577
                                message += "<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>" + this.moBaton.sUserName + "</div>";

                                // By this point the message has the regards block appended, signed
                                // with moBaton.sUserName. The header row is added before the
                                // recipient rows, and both use the same processId.
                                oDataRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                oDataRow["PROCESS_ID"] = processId;
                                oDataRow["SUBJECT"] = subject;
                                oDataRow["MESSAGE"] = message;
                                oDataRow["OPERATION_ID"] = mnOperationId;
                                // The enum is cast back to int, so this column holds the same
                                // value that arrived in SUB_OPERATION_ID.
                                oDataRow["SUB_OPERATION_ID"] = (int)operation;
                                // Priority is fixed at 0 for every mail this method creates.
                                oDataRow["PRIORITY"] = 0;
                                // The mail's object is SUB_OBJECT_ID[0], not OBJECT_ID[0], because
                                // OBJECT_ID[0] served as the notification id above. An empty
                                // SUB_OBJECT_ID would throw here and fall into the catch block
                                // with Failed.
                                oDataRow["OBJECT_ID"] = oMailList.mailHeader.SUB_OBJECT_ID[0];
                                oDataRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.CHMP_EVENT;
                                // EXT_MAIL_TYPE is passed through from the header unchanged.
                                oDataRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                                // Internal recipients are handled in three passes, one for each
                                // MAIL_MODE value: 0 becomes To, 1 becomes Cc and 2 becomes Bcc.
                                // Users with any other mode value are not picked up by any pass.
                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    userIds = new List<int>();
                                    // Distinct removes repeated ids within a mode. For example,
                                    // mode-0 users with ids 7, 3 and 7 give the list [7, 3], so
                                    // each user is queried and added once per mode.
                                    userIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 0).Select(x => x.USER_ID).Distinct().ToList();
                                    // An empty list skips the query entirely, so no database call
                                    // is made for a mode that has no users.
                                    if (userIds.Count > 0)
                                    {
                                        oDataSet = new DataSet();
                                        oExecuteSqlList = new List<string>();
                                        // All ids go in as one comma-joined parameter, so [7, 3]
                                        // becomes the single string "7,3" for the list-based user
                                        // query.
                                        oExecuteSqlList.Add(string.Join<int>(",", userIds.ToList()));
                                        // The query returns user rows for the requested ids; an id
                                        // with no matching user simply yields no row and therefore
                                        // no recipient.
                                        oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Master.User.USER_SELECT_BY_LIST_OF_ID, oExecuteSqlList));
                                        // Only the first table of the result is read, and one
                                        // recipient row is written for each returned user row, not
                                        // for each requested id.
                                        if (oDataSet != null && oDataSet.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                                            {
                                                oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                oDataRow["PROCESS_ID"] = processId;
                                                // The recipient is stored by LOGIN_NAME taken from
                                                // the query result, not by user id.
                                                oDataRow["LOGIN_NAME"] = oDataSet.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                // Mode 0 users become To recipients.
                                                oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.TO_EMAIL;
                                                oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                                            }
                                        }
                                    }


                                    userIds = new List<int>();
                                    // Second pass: MAIL_MODE 1 users, deduplicated the same way
                                    // and later written as Cc recipients.
                                    userIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 1).Select(x => x.USER_ID).Distinct().ToList();
                                    if (userIds.Count > 0)
                                    {
                                        oDataSet = new DataSet();
                                        oExecuteSqlList = new List<string>();
                                        oExecuteSqlList.Add(string.Join<int>(",", userIds.ToList()));
                                        // The same list query runs again for this mode, so up to
                                        // three user queries can run per mail.
                                        oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Master.User.USER_SELECT_BY_LIST_OF_ID, oExecuteSqlList));
                                        if (oDataSet != null && oDataSet.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                                            {
                                                oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                oDataRow["PROCESS_ID"] = processId;
                                                oDataRow["LOGIN_NAME"] = oDataSet.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                // Mode 1 users become Cc recipients.
                                                oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.CC_EMAIL;
                                                oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                                            }
                                        }
                                    }
                                    userIds = new List<int>();
                                    // Third pass: MAIL_MODE 2 users, later written as Bcc
                                    // recipients. A user listed under two modes gets a row in
                                    // each, for example both To and Bcc.
                                    userIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 2).Select(x => x.USER_ID).Distinct().ToList();
                                    if (userIds.Count > 0)
                                    {
                                        oDataSet = new DataSet();
                                        oExecuteSqlList = new List<string>();
                                        oExecuteSqlList.Add(string.Join<int>(",", userIds.ToList()));
                                        oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Master.User.USER_SELECT_BY_LIST_OF_ID, oExecuteSqlList));
                                        if (oDataSet != null && oDataSet.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                                            {
                                                oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                oDataRow["PROCESS_ID"] = processId;
                                                oDataRow["LOGIN_NAME"] = oDataSet.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                // Mode 2 users become Bcc recipients.
                                                oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.BCC_EMAIL;
                                                oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                                            }
                                        }
                                    }
                                }
                                // External recipients need no lookup; their addresses are written
                                // directly to INPUT_MAIL_RECIPIENTS_EXTERNAL, again in three
                                // passes for modes 0, 1 and 2.
                                if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                {
                                    loginNames = new List<string>();
                                    loginNames = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 0).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int i = 0; i < loginNames.Count; i++)
                                    {
                                        oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                        oDataRow["PROCESS_ID"] = processId;
                                        // The external address goes into the EXTERNAL_MAIL_ID
                                        // column, while internal recipients use LOGIN_NAME.
                                        oDataRow["EXTERNAL_MAIL_ID"] = loginNames[i];
                                        oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.TO_EMAIL;
                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDataRow);
                                    }
                                    loginNames = new List<string>();
                                    // Mode 1 external addresses, written as Cc.
                                    loginNames = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 1).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int i = 0; i < loginNames.Count; i++)
                                    {
                                        oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                        oDataRow["PROCESS_ID"] = processId;
                                        oDataRow["EXTERNAL_MAIL_ID"] = loginNames[i];
                                        oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.CC_EMAIL;
                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDataRow);
                                    }
                                    loginNames = new List<string>();
                                    // Mode 2 external addresses, written as Bcc.
                                    loginNames = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 2).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int i = 0; i < loginNames.Count; i++)
                                    {
                                        oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                        oDataRow["PROCESS_ID"] = processId;
                                        oDataRow["EXTERNAL_MAIL_ID"] = loginNames[i];
                                        oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.BCC_EMAIL;
                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDataRow);
                                    }
                                }
                            }
                        }
                        break;
                    // The minutes case follows the same steps as the proposal case; the only
                    // difference in the data written is the SUB_OPERATION_ID value stored on the
                    // header row.
                    case CEnumerator.Risk.MailSubOperations.MAIL_SUB_OPERATION_RISK_CHMP_EVENT_MINUTES:

                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Dossier.Submission.EventType.EVENT_TYPE_PLANNED)
                        {
                            // Loads the input tables before any row is created for this mail.
                            GetInputSchema(CEnumerator.Mail.Operations.MAIL_OPERATION_APPLICATION, ref oDsMailSchema);
                            //Fetch configured mail template
                            oDsMailTemplateId = new DataSet();
                            // As in the proposal case, OBJECT_ID[0] acts as the notification id
                            // when selecting the configured template.
                            CSQLManager.MakeParm(ref oDsMailTemplateId, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.INT, oMailList.mailHeader.OBJECT_ID[0].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            oDBManager.GetFieldValue<int>("NOTIFICATION_CONFIG", "MAIL_TEMPLATE_ID", ref templateId, oDsMailTemplateId);
                            // A missing or non-positive template id skips the mail silently and
                            // still yields Success.
                            if (templateId > 0)
                            {
                                // A template failure returns Failed before the header row is
                                // written.
                                if ((int)GetConfiguredMail(templateId, CEnumerator.Objects.CHMP_EVENT,
                                           oMailList.mailHeader.OBJECT_ID[0], oMailList.mailHeader.SUB_OBJECT_ID, ref subject,
                                           ref message) == Constants.retFAIL)
                                {
                                    return retVal;
                                }
                                // Append Regards Section : ANI00014577
                                message += "<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>" + this.moBaton.sUserName + "</div>";

                                // The header row carries the regards-signed message and the shared
                                // processId that its recipient rows will repeat.
                                oDataRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                oDataRow["PROCESS_ID"] = processId;
                                oDataRow["SUBJECT"] = subject;
                                oDataRow["MESSAGE"] = message;
                                oDataRow["OPERATION_ID"] = mnOperationId;
                                oDataRow["SUB_OPERATION_ID"] = (int)operation;
                                oDataRow["PRIORITY"] = 0;
                                // The object id is again SUB_OBJECT_ID[0], which must contain at
                                // least one element.
                                oDataRow["OBJECT_ID"] = oMailList.mailHeader.SUB_OBJECT_ID[0];
                                oDataRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.CHMP_EVENT;
                                oDataRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                                // Internal users are resolved per mode (0 To, 1 Cc, 2 Bcc) through
                                // the same list-based user query.
                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    userIds = new List<int>();
                                    userIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 0).Select(x => x.USER_ID).Distinct().ToList();
                                    if (userIds.Count > 0)
                                    {
                                        oDataSet = new DataSet();
                                        oExecuteSqlList = new List<string>();
                                        oExecuteSqlList.Add(string.Join<int>(",", userIds.ToList()));
                                        // One user query runs per non-empty mode.
                                        oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Master.User.USER_SELECT_BY_LIST_OF_ID, oExecuteSqlList));
                                        if (oDataSet != null && oDataSet.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                                            {
                                                oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                oDataRow["PROCESS_ID"] = processId;
                                                oDataRow["LOGIN_NAME"] = oDataSet.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.TO_EMAIL;
                                                oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                                            }
                                        }
                                    }
                                    // Cc pass for internal users.
                                    userIds = new List<int>();
                                    userIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 1).Select(x => x.USER_ID).Distinct().ToList();
                                    if (userIds.Count > 0)
                                    {
                                        oDataSet = new DataSet();
                                        oExecuteSqlList = new List<string>();
                                        oExecuteSqlList.Add(string.Join<int>(",", userIds.ToList()));
                                        oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Master.User.USER_SELECT_BY_LIST_OF_ID, oExecuteSqlList));
                                        if (oDataSet != null && oDataSet.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                                            {
                                                oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                oDataRow["PROCESS_ID"] = processId;
                                                oDataRow["LOGIN_NAME"] = oDataSet.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.CC_EMAIL;
                                                oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                                            }
                                        }
                                    }
                                    // Bcc pass for internal users.
                                    userIds = new List<int>();
                                    userIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 2).Select(x => x.USER_ID).Distinct().ToList();
                                    if (userIds.Count > 0)
                                    {
                                        oDataSet = new DataSet();
                                        oExecuteSqlList = new List<string>();
                                        oExecuteSqlList.Add(string.Join<int>(",", userIds.ToList()));
                                        oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Master.User.USER_SELECT_BY_LIST_OF_ID, oExecuteSqlList));
                                        if (oDataSet != null && oDataSet.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                                            {
                                                oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                oDataRow["PROCESS_ID"] = processId;
                                                oDataRow["LOGIN_NAME"] = oDataSet.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.BCC_EMAIL;
                                                oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                                            }
                                        }
                                    }
                                }
                                // External addresses are written directly, one row per distinct
                                // address per mode.
                                if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                {
                                    loginNames = new List<string>();
                                    loginNames = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 0).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int i = 0; i < loginNames.Count; i++)
                                    {
                                        oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                        oDataRow["PROCESS_ID"] = processId;
                                        oDataRow["EXTERNAL_MAIL_ID"] = loginNames[i];
                                        oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.TO_EMAIL;
                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDataRow);
                                    }
                                    loginNames = new List<string>();
                                    // Cc pass for external addresses.
                                    loginNames = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 1).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int i = 0; i < loginNames.Count; i++)
                                    {
                                        oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                        oDataRow["PROCESS_ID"] = processId;
                                        oDataRow["EXTERNAL_MAIL_ID"] = loginNames[i];
                                        oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.CC_EMAIL;
                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDataRow);
                                    }
                                    loginNames = new List<string>();
                                    // Bcc pass for external addresses.
                                    loginNames = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 2).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int i = 0; i < loginNames.Count; i++)
                                    {
                                        oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                        oDataRow["PROCESS_ID"] = processId;
                                        oDataRow["EXTERNAL_MAIL_ID"] = loginNames[i];
                                        oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.BCC_EMAIL;
                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDataRow);
                                    }
                                }
                            }
                        }
                        break;

                    // These five dossier sub-operations share one path: default mail content,
                    // OBJECT_ID[0] as the mail object and recipients taken from the supplied
                    // lists.
                    case CEnumerator.Risk.MailSubOperations.MAIL_SUB_OPERATION_DOSSIER_REPORT_DISTRIBUTION:
                    case CEnumerator.Risk.MailSubOperations.MAIL_SUB_OPERATION_DOSSIER_CHMP_EVENT_PARTICIPANTS:
                    case CEnumerator.Risk.MailSubOperations.MAIL_SUB_OPERATION_DOSSIER_CHMP_EVENT_TASK:
                    case CEnumerator.Risk.MailSubOperations.MAIL_SUB_OPERATION_DOSSIER_REPORT_CREATION:
                    case CEnumerator.Risk.MailSubOperations.MAIL_SUB_OPERATION_DOSSIER_REPORT_GROUP_RATING:

                        // As in the other branches, non-planned content produces no mail.
                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Dossier.Submission.EventType.EVENT_TYPE_PLANNED)
                        {
                            GetInputSchema(CEnumerator.Mail.Operations.MAIL_OPERATION_APPLICATION, ref oDsMailSchema);
                            // Subject and message come from GetDefaultMail, given the whole
                            // header. No template lookup is done, and no regards block is appended
                            // in this branch.
                            if ((int)GetDefaultMail(oMailList.mailHeader,ref subject, ref message) == Constants.retFAIL)
                            {
                                return retVal;
                            }
                            // One header row is written for the whole group, and every recipient
                            // below shares its processId.
                            oDataRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                            oDataRow["PROCESS_ID"] = processId;
                            oDataRow["SUBJECT"] = subject;
                            oDataRow["MESSAGE"] = message;
                            oDataRow["OPERATION_ID"] = mnOperationId;
                            oDataRow["SUB_OPERATION_ID"] = (int)operation;
                            oDataRow["PRIORITY"] = 0;
                            // Here OBJECT_ID[0] is the mail object itself, unlike the template
                            // cases, which use SUB_OBJECT_ID[0].
                            oDataRow["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                            // The object type is CHMP_EVENT even for these dossier sub-operations.
                            oDataRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.CHMP_EVENT;
                            oDataRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                            oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                            // Internal recipients are resolved exactly as in the template cases,
                            // with modes 0, 1 and 2 mapped to To, Cc and Bcc.
                            if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                            {
                                userIds = new List<int>();
                                userIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 0).Select(x => x.USER_ID).Distinct().ToList();
                                if (userIds.Count > 0)
                                {
                                    oDataSet = new DataSet();
                                    oExecuteSqlList = new List<string>();
                                    oExecuteSqlList.Add(string.Join<int>(",", userIds.ToList()));
                                    // The comma-joined id list is the only parameter of the user
                                    // query.
                                    oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Master.User.USER_SELECT_BY_LIST_OF_ID, oExecuteSqlList));
                                    if (oDataSet != null && oDataSet.Tables.Count > 0)
                                    {
                                        for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                                        {
                                            oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oDataRow["PROCESS_ID"] = processId;
                                            oDataRow["LOGIN_NAME"] = oDataSet.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.TO_EMAIL;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                                        }
                                    }
                                }
                                // Cc pass for internal users.
                                userIds = new List<int>();
                                userIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 1).Select(x => x.USER_ID).Distinct().ToList();
                                if (userIds.Count > 0)
                                {
                                    oDataSet = new DataSet();
                                    oExecuteSqlList = new List<string>();
                                    oExecuteSqlList.Add(string.Join<int>(",", userIds.ToList()));
                                    oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Master.User.USER_SELECT_BY_LIST_OF_ID, oExecuteSqlList));
                                    if (oDataSet != null && oDataSet.Tables.Count > 0)
                                    {
                                        for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                                        {
                                            oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oDataRow["PROCESS_ID"] = processId;
                                            oDataRow["LOGIN_NAME"] = oDataSet.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.CC_EMAIL;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                                        }
                                    }
                                }
                                // Bcc pass for internal users.
                                userIds = new List<int>();
                                userIds = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 2).Select(x => x.USER_ID).Distinct().ToList();
                                if (userIds.Count > 0)
                                {
                                    oDataSet = new DataSet();
                                    oExecuteSqlList = new List<string>();
                                    oExecuteSqlList.Add(string.Join<int>(",", userIds.ToList()));
                                    oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)CEnumerator.Master.User.USER_SELECT_BY_LIST_OF_ID, oExecuteSqlList));
                                    if (oDataSet != null && oDataSet.Tables.Count > 0)
                                    {
                                        for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                                        {
                                            oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                            oDataRow["PROCESS_ID"] = processId;
                                            oDataRow["LOGIN_NAME"] = oDataSet.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                            oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.BCC_EMAIL;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                                        }
                                    }
                                }
                            }
                            // External addresses are added without any lookup.
                            if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                            {
                                loginNames = new List<string>();
                                loginNames = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 0).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < loginNames.Count; i++)
                                {
                                    oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oDataRow["PROCESS_ID"] = processId;
                                    oDataRow["EXTERNAL_MAIL_ID"] = loginNames[i];
                                    oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.TO_EMAIL;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDataRow);
                                }
                                loginNames = new List<string>();
                                // Cc pass for external addresses.
                                loginNames = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 1).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < loginNames.Count; i++)
                                {
                                    oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oDataRow["PROCESS_ID"] = processId;
                                    oDataRow["EXTERNAL_MAIL_ID"] = loginNames[i];
                                    oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.CC_EMAIL;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDataRow);
                                }
                                loginNames = new List<string>();
                                // Bcc pass for external addresses.
                                loginNames = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 2).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                for (int i = 0; i < loginNames.Count; i++)
                                {
                                    oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                    oDataRow["PROCESS_ID"] = processId;
                                    oDataRow["EXTERNAL_MAIL_ID"] = loginNames[i];
                                    oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.BCC_EMAIL;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oDataRow);
                                }
                            }
                        }
                        break;

                    // The workshop action-item case ignores the supplied recipient lists.
                    // Recipients come from three database queries, and each non-empty group gets
                    // its own mail with its own header row and processId.
                    case CEnumerator.Risk.MailSubOperations.MAIL_SUB_OPERATION_RISK_ANALYSIS_WORKSHOP_ACTION_ITEM:
                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Dossier.Submission.EventType.EVENT_TYPE_PLANNED)
                        {
                            GetInputSchema(CEnumerator.Mail.Operations.MAIL_OPERATION_APPLICATION, ref oDsMailSchema);
                            // Default content is used, and a failure here returns Failed before
                            // any query runs or any row is added.
                            if ((int)GetDefaultMail(oMailList.mailHeader, ref subject, ref message) == Constants.retFAIL)
                            {
                                return retVal;
                            }
                            oExecuteSqlList = new List<string>();
                            oSQLList = new List<string>();
                            // OBJECT_ID[0] is the only parameter and is shared by all three
                            // queries below.
                            oExecuteSqlList.Add(oMailList.mailHeader.OBJECT_ID[0].ToString());

                            // The order of adding sets the table order of the result: owner first,
                            // then actionee, then notify. The index checks below (Tables[0], [1],
                            // [2]) depend on that order.
                            oSQLList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.RISK, (int)CEnumerator.Risk.MailNotification.MAIL_SELECT_OWNER_LOGIN_NAME_OLD, oExecuteSqlList), "RISK_OWNER_LOGIN_NAME"));
                            oSQLList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.RISK, (int)CEnumerator.Risk.MailNotification.MAIL_SELECT_ACTIONEE_LOGIN_NAME_OLD, oExecuteSqlList), "ACTIONEE_LOGIN_NAME"));
                            oSQLList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.RISK, (int)CEnumerator.Risk.MailNotification.MAIL_SELECT_NOTIFY_LOGIN_NAME_OLD, oExecuteSqlList), "NOTIFY_LOGIN_NAME"));

                            oDataSet = new DataSet();
                            // All three statements go in one GetData call, and the result is read
                            // as one table per statement in the order they were added.
                            oDataSet = oDBManager.GetData(oSQLList);
                            // Appends the digits 1 and 0 to the process id. For example,
                            // PROCESS_ID 5 becomes "510" and so 510; the mails then take 510, 511
                            // and 512 in turn as groups are written. If the joined digits do not
                            // fit an int, TryParse sets processId to 0.
                            int.TryParse(processId + "" + 1 + "" + 0, out processId);
                            // The owner mail is written only if there is at least one owner row
                            // and the first owner's login differs from the current user's
                            // moBaton.msLoginName. This keeps users from notifying themselves as
                            // owner, but only the first row is compared.
                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0 &&
                                !oDataSet.Tables[0].Rows[0]["RISK_OWNER_LOGIN_NAME"].ToString().Equals((moBaton.msLoginName)))
                            {
                                // The owner mail's header row; the actionee and notify groups
                                // below each get their own header with the same subject and
                                // message.
                                oDataRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                oDataRow["PROCESS_ID"] = processId;
                                oDataRow["SUBJECT"] = subject;
                                oDataRow["MESSAGE"] = message;
                                oDataRow["OPERATION_ID"] = mnOperationId;
                                oDataRow["SUB_OPERATION_ID"] = (int)operation;
                                oDataRow["PRIORITY"] = 0;
                                oDataRow["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                oDataRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.CHMP_EVENT;
                                oDataRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oDataRow);

                                // Every owner row becomes a To recipient under the current
                                // processId, including rows after the first.
                                for (int i = 0; i < oDataSet.Tables[0].Rows.Count; i++)
                                {
                                    oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                    oDataRow["PROCESS_ID"] = processId;
                                    oDataRow["LOGIN_NAME"] = oDataSet.Tables[0].Rows[i]["RISK_OWNER_LOGIN_NAME"].ToString();
                                    oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.TO_EMAIL;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                                }
                                // Moves to the next process id only when an owner mail was
                                // written. If the owner mail was skipped, the actionee mail takes
                                // 510 instead of 511.
                                processId++;
                            }

                            // The actionee group has no self-notification check, so the current
                            // user is mailed if listed as an actionee.
                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[1].Rows.Count > 0)//Actionee
                            {
                                oDataRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                oDataRow["PROCESS_ID"] = processId;
                                oDataRow["SUBJECT"] = subject;
                                oDataRow["MESSAGE"] = message;
                                oDataRow["OPERATION_ID"] = mnOperationId;
                                oDataRow["SUB_OPERATION_ID"] = (int)operation;
                                oDataRow["PRIORITY"] = 0;
                                oDataRow["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                oDataRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.CHMP_EVENT;
                                oDataRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                                // Each actionee login becomes a To recipient of the actionee mail.
                                for (int i = 0; i < oDataSet.Tables[1].Rows.Count; i++)
                                {
                                    oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                    oDataRow["PROCESS_ID"] = processId;
                                    oDataRow["LOGIN_NAME"] = oDataSet.Tables[1].Rows[i]["ACTIONEE_LOGIN_NAME"].ToString();
                                    oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.TO_EMAIL;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                                }
                                // Advances the id so that the notify group, if present, gets a
                                // distinct PROCESS_ID.
                                processId++;
                            }

                            // Notify recipients form the third mail; like the actionee group, it
                            // is written whenever its table has rows.
                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[2].Rows.Count > 0)//Notify
                            {
                                oDataRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                oDataRow["PROCESS_ID"] = processId;
                                oDataRow["SUBJECT"] = subject;
                                oDataRow["MESSAGE"] = message;
                                oDataRow["OPERATION_ID"] = mnOperationId;
                                oDataRow["SUB_OPERATION_ID"] = (int)operation;
                                oDataRow["PRIORITY"] = 0;
                                oDataRow["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                oDataRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.CHMP_EVENT;
                                oDataRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                                // Each notify login becomes a To recipient under this mail's
                                // processId.
                                for (int i = 0; i < oDataSet.Tables[2].Rows.Count; i++)
                                {
                                    oDataRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                    oDataRow["PROCESS_ID"] = processId;
                                    oDataRow["LOGIN_NAME"] = oDataSet.Tables[2].Rows[i]["NOTIFY_LOGIN_NAME"].ToString();
                                    oDataRow["MAIL_MODE"] = (int)CEnumerator.Mail.EmailType.TO_EMAIL;
                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oDataRow);
                                }
                                // A final increment after the last group; processId is not read
                                // again in this method after this.
                                processId++;
                            }
                        }
                        break;
                }
                // Reached after any branch that completes, including branches that wrote nothing,
                // so Success means no failure was found, not that a mail was queued.
                retVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                // The exception text is passed as the single parameter of the common exception
                // message. retVal is still Failed, so the caller gets Failed together with this
                // message.
                oParamList = new List<string>();
                oParamList.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_MAIL, (int)CEnumerator.Message.BIZLOGIC_COMMON_EXCEPTION, ((oParamList))));
            }
            finally
            {
                // Runs on normal completion, on every early return inside the try block and after
                // a caught exception, so EXIT is always logged once per call.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                // Clearing these locals ends the method's references; oDsMailSchema is not touched
                // here, so the rows already added stay with the caller.
                oDiagnosis = null;
                oParamList = null;
                oExecuteSqlList = null;
                oSQLList = null;
            }

            // Returns Failed unless the try block reached its final assignment.
            return retVal;
        }
    }
}
