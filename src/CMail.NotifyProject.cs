/*
 * Turns a project mail request into rows of the caller's DataSet: at most one header row in
 * INPUT_MAIN, plus internal and external recipient rows. NotifyProject checks the request, tags
 * PROCESS_ID with the Mail module value, and branches on SUB_OPERATION_ID and then on
 * CONTENT_TYPE. Each branch first has a separate CMail instance create the input tables through
 * GetInputSchema. It then gets the subject and body from GetConfiguredMail when query 271 yields a
 * positive template id, or from GetDefaultMail in the FIXED branches. Internal user ids are
 * resolved to login names through query 243, one query per mail mode, while external addresses are
 * copied directly. Every helper is built on the shared moBaton, which also collects error
 * messages, and the finally block closes the START trace with an EXIT trace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using DataContract = Wrench_DataContract;
using MessagesBank = Wrench_MessageBank;
using SQLBank = Wrench_SQLBank;
using Utilities = Wrench_Utilities;
namespace PelvaNix
{
    public partial class CMail
    {
        /// <summary>
        /// Fills oDsMailSchema with one mail header row and its To/Cc/Bcc recipient rows for a
        /// project mail sub-operation. Returns SUCCESS when no exception is thrown, even if nothing
        /// was added, and -1 on invalid input, a failed template or default-text lookup, or an
        /// exception.
        /// </summary>
        private CEnumerator.ReturnCode NotifyProject(DataContract.Mail.MailList oMailList, ref DataSet oDsMailSchema)
        {
            // Built before the try, so the finally block can always use it to write the EXIT
            // trace, even when validation returns early.
            Utilities.CDiagnostics oWrenchTrace = new Utilities.CDiagnostics(ref moBaton);

            // Stays null until the try creates it. It runs the template query and every login
            // query in this method.
            Utilities.CDBManager dbManager = null;
            // A second CMail on the same moBaton. It is used to build the input tables, while the
            // template and default-text helpers are called on the current instance.
            CMail appMail = null;
            // Holds the exception text that the catch block passes to the error message.
            List<string> sMessageToLog = new List<string>();
            // Reused for the template lookup, which gets its query as a one-item list.
            List<string> lstSqlQueries = new List<string>();
            // Replaced before each query, so it only ever holds the values for the next GetSQL
            // call.
            List<string> lstParameters = new List<string>();
            // Starts as -1 so that every early return and the catch block report failure. Only the
            // line after the switch sets SUCCESS.
            CEnumerator.ReturnCode enReturnCode = (CEnumerator.ReturnCode)(-1);

            // Copied from the header only after validation passes. It is written unchanged into
            // the FIXED header rows.
            int iOperation = -1;
            // Subject and body start empty and are filled by reference. If a helper leaves either
            // one empty, the later non-empty check writes no rows.
            string sSubject = string.Empty;
            string sMessage = string.Empty;
            // Holds the raw PROCESS_ID first and then the tagged id. The same value goes on the
            // header row and on every recipient row of a call.
            int iModuleId;
            // Reused for every header and recipient row. Each row is filled completely before
            // Rows.Add attaches it.
            DataRow dtRow;
            // Distinct user ids for one mail mode at a time. The list is rebuilt before each mode.
            List<int> lstUserIds;
            // Result of query 243. Only its first table and its LOGIN_NAME column are read.
            DataSet dsUsers;
            DataSet dsTemplates;
            // Starts at -1, so an empty template result counts as no template. int.TryParse sets 0
            // when parsing fails, for example on a DBNull cell that prints as an empty string, and
            // 0 also counts as no template because the test is <= 0.
            int iOrderResourceMailTemplateId = -1;
            try
            {
                // START is logged first inside the try and paired with EXIT in finally.
                oWrenchTrace.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                // Every helper gets moBaton by reference, so they share its state and its Messages
                // collection.
                dbManager = new Utilities.CDBManager(ref moBaton);
                CUtility oWrenchUtility = new CUtility(ref moBaton);
                Utilities.CTools oWrenchTools = new Utilities.CTools(ref moBaton);
                // Only this instance calls GetInputSchema, but the schema it builds lands in the
                // caller's oDsMailSchema, passed by reference.
                appMail = new CMail(ref moBaton);


                #region Mode Validations and Method calling
                // OBJECT_ID[0] is read later without a further check, so an empty list must be
                // rejected here. PROCESS_ID is not checked: a null value throws on .Value below,
                // is caught, logged and returns -1.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    // Message 2 of OPERATIONMGMT is the one reported for invalid input. The
                    // finally block still runs after the return below.
                    moBaton.Messages.Add(MessagesBank.CMsgManager.GetMessage(CEnumerator.Modules.OPERATIONMGMT, 2), "");
                    // Still -1 here, so the caller sees failure and oDsMailSchema is left as it
                    // was.
                    return enReturnCode;
                }
                // Copied as given. Only the FIXED branches write it to the header row.
                iOperation = oMailList.mailHeader.OPERATION_ID;
                // Holds the untagged PROCESS_ID only until the next statement replaces it.
                iModuleId = oMailList.PROCESS_ID.Value;
                // Builds the process id as text: PROCESS_ID, then the numeric value of
                // Modules.Mail, then "0". For example, PROCESS_ID 12 with a Mail value of 5 gives
                // "1250". If the text overflows int, the PROCESS_ID is kept as given.
                iModuleId = int.TryParse(iModuleId.ToString() + (int)CEnumerator.Modules.Mail + "0", out int iTaggedId) ? iTaggedId : iModuleId;
                // Sub-operations that match no case add no rows but still return SUCCESS.
                switch (oMailList.mailHeader.SUB_OPERATION_ID)
                {
                    // Handles both FIXED and JOB_SPECIFIC content. Any other CONTENT_TYPE falls
                    // through to break, adds no tables or rows, and returns SUCCESS.
                    case (int)CEnumerator.Project.MailSubOperations.COMPILATION_REQUEST:
                        // FIXED content gets the full header row and TO/CC/BCC recipients. It
                        // falls back to default text when no template is configured.
                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.MailContentType.FIXED)
                        {
                            // The input tables must exist before NewRow is called on them below.
                            // This call creates them, and does so before any template lookup.
                            appMail.GetInputSchema(CEnumerator.Mail.Operations.INSERT, ref oDsMailSchema);

                            // A fresh list, so the template query gets exactly one parameter.
                            lstParameters = new List<string>();
                            // The first object id, as text, is the only parameter of query 271.
                            lstParameters.Add(oMailList.mailHeader.OBJECT_ID[0].ToString());


                            // A fresh list, so only the template query is sent in this GetData
                            // call.
                            lstSqlQueries = new List<string>();
                            // Looks up the template configured for the first object id only. Other
                            // ids in OBJECT_ID do not affect the template choice or the header
                            // row.
                            lstSqlQueries.Add(SQLBank.CSQLManager.FilterFields(SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 271, lstParameters), "ORDER_RESOURCE_MAIL_TEMPLATE_ID"));
                            // The empty DataSet is replaced by the GetData result on the next
                            // line. The null check after that covers a null result.
                            dsTemplates = new DataSet();
                            // GetData receives the query list. Only the first table of the result
                            // is read.
                            dsTemplates = dbManager.GetData(lstSqlQueries);
                            // Checks the table and row count before indexing. With no row, the
                            // template id stays at its initial -1.
                            if (dsTemplates != null && dsTemplates.Tables.Count > 0 && dsTemplates.Tables[0].Rows.Count > 0)
                                int.TryParse(dsTemplates.Tables[0].Rows[0]["ORDER_RESOURCE_MAIL_TEMPLATE_ID"].ToString(), out iOrderResourceMailTemplateId);
                            // A missing or non-positive template id falls back to the built-in
                            // default subject and body.
                            if (iOrderResourceMailTemplateId <= 0)
                            {
                                // A -1 from the lookup aborts the method with -1. The schema
                                // tables already exist but hold no rows yet.
                                if ((int)GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == -1)
                                    return enReturnCode;
                            }
                            else
                            {
                                // The template id, USER_MGMT, the first object id and
                                // SUB_OBJECT_ID select and fill the text. sSubject and sMessage
                                // are filled by reference, and a -1 ends the method with the
                                // tables created but empty.
                                if ((int)GetConfiguredMail(iOrderResourceMailTemplateId, CEnumerator.Objects.USER_MGMT, oMailList.mailHeader.OBJECT_ID[0], oMailList.mailHeader.SUB_OBJECT_ID, ref sSubject, ref sMessage) == -1)
                                    return enReturnCode;
                            }
                            // Both subject and body must be non-empty. Otherwise no header or
                            // recipient rows are written, and the method still returns SUCCESS.
                            if (!String.IsNullOrEmpty(sSubject) && !String.IsNullOrEmpty(sMessage))
                            {
                                // NewRow gives a detached row that has the INPUT_MAIN columns. It
                                // only becomes part of the table at Rows.Add.
                                dtRow = oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIN.ToString()].NewRow();
                                // Each column name must exist in the table built by
                                // GetInputSchema. An unknown name makes the DataRow indexer throw,
                                // and the catch then returns -1.
                                dtRow[CEnumerator.Mail.DataFields.PROCESS_ID.ToString()] = iModuleId;
                                dtRow[CEnumerator.Mail.DataFields.SUBJECT.ToString()] = sSubject;
                                dtRow[CEnumerator.Mail.DataFields.MESSAGE.ToString()] = sMessage;
                                // Written from OPERATION_ID as validated, or as whatever value the
                                // header carried.
                                dtRow[CEnumerator.Project.DataFields.OPERATION_ID.ToString()] = iOperation;
                                // Every mail built here is written with priority 0.
                                dtRow[CEnumerator.Mail.DataFields.PRIORITY.ToString()] = 0;
                                // The header records only the first object id, matching the
                                // template lookup.
                                dtRow[CEnumerator.Project.DataFields.OBJECT_ID.ToString()] = oMailList.mailHeader.OBJECT_ID[0];
                                // OBJECT_TYPE is always USER_MGMT here, whatever the
                                // sub-operation.
                                dtRow[CEnumerator.Project.DataFields.OBJECT_TYPE.ToString()] = (int)CEnumerator.Modules.USER_MGMT;
                                // EXT_MAIL_TYPE and SUB_OPERATION_ID are copied from the request
                                // header without checks.
                                dtRow[CEnumerator.Mail.DataFields.EXT_MAIL_TYPE.ToString()] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                dtRow[CEnumerator.Project.DataFields.SUB_OPERATION_ID.ToString()] = oMailList.mailHeader.SUB_OPERATION_ID;
                                // Once attached, the header row stays even if a later recipient
                                // query throws.
                                oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIN.ToString()].Rows.Add(dtRow);

                                // MAIL_MODE 0, 1 and 2 become TO, CC and BCC. Entries with any
                                // other mode are silently ignored. Distinct applies within one
                                // mode only, so a user listed under two modes gets one row per
                                // mode.
                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    // This empty list is discarded at once; the LINQ result below
                                    // replaces it.
                                    lstUserIds = new List<int>();
                                    lstUserIds = (from x in oMailList.mailInternalUsers
                                                  where x.MAIL_MODE == 0
                                                  select x.USER_ID).Distinct().ToList();
                                    // Skips the database call when no internal user has MAIL_MODE
                                    // 0.
                                    if (lstUserIds.Count > 0)
                                    {
                                        dsUsers = new DataSet();
                                        lstParameters = new List<string>();
                                        // Ids go to the query as one comma-separated string; for
                                        // example, [4, 9] becomes "4,9".
                                        lstParameters.Add(string.Join(",", lstUserIds.ToList()));
                                        // One query per mode, whatever the number of ids. For
                                        // example, three TO ids and two CC ids give two calls.
                                        dsUsers = dbManager.GetData(SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 243, lstParameters));
                                        // Rows are written per login the query returns, not per
                                        // requested id. An unknown id adds nothing, and a missing
                                        // result table adds no recipients without failing.
                                        if (dsUsers != null && dsUsers.Tables.Count > 0)
                                        {
                                            // The Tables.Count guard makes Tables[0] safe to read.
                                            // An empty table simply adds no rows.
                                            for (int i = 0; i < dsUsers.Tables[0].Rows.Count; i++)
                                            {
                                                dtRow = oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                dtRow[CEnumerator.Mail.InputMlsInt.PROCESS_ID.ToString()] = iModuleId;
                                                // ToString turns a DBNull login into an empty string
                                                // rather than throwing. A missing LOGIN_NAME column
                                                // throws and ends in the catch.
                                                dtRow[CEnumerator.Mail.InputMlsInt.LOGIN_NAME.ToString()] = dsUsers.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                // The enum value is stored as an int, matching the
                                                // int MAIL_MODE used on input.
                                                dtRow[CEnumerator.Mail.CUserDetails.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.TO;
                                                oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(dtRow);
                                            }
                                        }
                                    }

                                    // Same lookup as above, for CC recipients (MAIL_MODE 1).
                                    lstUserIds = new List<int>();
                                    lstUserIds = (from x in oMailList.mailInternalUsers
                                                  where x.MAIL_MODE == 1
                                                  select x.USER_ID).Distinct().ToList();
                                    if (lstUserIds.Count > 0)
                                    {
                                        dsUsers = new DataSet();
                                        lstParameters = new List<string>();
                                        lstParameters.Add(string.Join(",", lstUserIds.ToList()));
                                        // Same query 243 with the CC id list. Its result replaces
                                        // the TO result in dsUsers.
                                        dsUsers = dbManager.GetData(SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 243, lstParameters));
                                        if (dsUsers != null && dsUsers.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < dsUsers.Tables[0].Rows.Count; i++)
                                            {
                                                dtRow = oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                dtRow[CEnumerator.Mail.InputMlsInt.PROCESS_ID.ToString()] = iModuleId;
                                                dtRow[CEnumerator.Mail.InputMlsInt.LOGIN_NAME.ToString()] = dsUsers.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                // These rows differ from the TO rows only in this
                                                // mode value.
                                                dtRow[CEnumerator.Mail.CUserDetails.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.CC;
                                                oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(dtRow);
                                            }
                                        }
                                    }

                                    // Same lookup as above, for BCC recipients (MAIL_MODE 2).
                                    lstUserIds = new List<int>();
                                    lstUserIds = (from x in oMailList.mailInternalUsers
                                                  where x.MAIL_MODE == 2
                                                  select x.USER_ID).Distinct().ToList();
                                    if (lstUserIds.Count > 0)
                                    {
                                        dsUsers = new DataSet();
                                        lstParameters = new List<string>();
                                        lstParameters.Add(string.Join(",", lstUserIds.ToList()));
                                        // Third and last login query, for BCC ids. It runs only
                                        // when at least one internal user has MAIL_MODE 2.
                                        dsUsers = dbManager.GetData(SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 243, lstParameters));
                                        if (dsUsers != null && dsUsers.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < dsUsers.Tables[0].Rows.Count; i++)
                                            {
                                                dtRow = oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                dtRow[CEnumerator.Mail.InputMlsInt.PROCESS_ID.ToString()] = iModuleId;
                                                dtRow[CEnumerator.Mail.InputMlsInt.LOGIN_NAME.ToString()] = dsUsers.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                // Stored as the BCC mode value in the same internal
                                                // recipients table.
                                                dtRow[CEnumerator.Mail.CUserDetails.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.BCC;
                                                oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(dtRow);
                                            }
                                        }
                                    }

                                }

                                // External recipients need no database lookup; the address is
                                // stored as given. Distinct compares strings exactly, so addresses
                                // that differ only in letter case are both kept.
                                if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                {
                                    // The list is reassigned before each mode, so earlier results
                                    // never carry over.
                                    List<string> lstUserEmails = new List<string>();

                                    lstUserEmails = new List<string>();
                                    // MAIL_MODE 0 is TO. As with internal users, modes outside 0–2
                                    // are dropped.
                                    lstUserEmails = (from x in oMailList.mailExternalUsers
                                                     where x.MAIL_MODE == 0
                                                     select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    // One row per distinct address in this mode, in first-seen
                                    // order as Distinct keeps it.
                                    for (int i = 0; i < lstUserEmails.Count; i++)
                                    {
                                        dtRow = oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        dtRow[CEnumerator.Mail.InputMlsExt.PROCESS_ID.ToString()] = iModuleId;
                                        // The address is stored exactly as supplied, with no
                                        // format check.
                                        dtRow[CEnumerator.Mail.InputMlsExt.EXTERNAL_MAIL_ID.ToString()] = lstUserEmails[i];
                                        dtRow[CEnumerator.Mail.CUserDetails.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.TO;
                                        // External rows go to their own table but share the
                                        // header's PROCESS_ID.
                                        oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(dtRow);
                                    }

                                    // MAIL_MODE 1 is CC.
                                    lstUserEmails = new List<string>();
                                    lstUserEmails = (from x in oMailList.mailExternalUsers
                                                     where x.MAIL_MODE == 1
                                                     select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    // CC addresses follow the TO rows in the external table.
                                    for (int i = 0; i < lstUserEmails.Count; i++)
                                    {
                                        dtRow = oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        dtRow[CEnumerator.Mail.InputMlsExt.PROCESS_ID.ToString()] = iModuleId;
                                        dtRow[CEnumerator.Mail.InputMlsExt.EXTERNAL_MAIL_ID.ToString()] = lstUserEmails[i];
                                        dtRow[CEnumerator.Mail.CUserDetails.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.CC;
                                        oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(dtRow);
                                    }

                                    // MAIL_MODE 2 is BCC.
                                    lstUserEmails = new List<string>();
                                    lstUserEmails = (from x in oMailList.mailExternalUsers
                                                     where x.MAIL_MODE == 2
                                                     select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    // BCC addresses are written last. An address listed under
                                    // several modes gets one row per mode.
                                    for (int i = 0; i < lstUserEmails.Count; i++)
                                    {
                                        dtRow = oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        dtRow[CEnumerator.Mail.InputMlsExt.PROCESS_ID.ToString()] = iModuleId;
                                        dtRow[CEnumerator.Mail.InputMlsExt.EXTERNAL_MAIL_ID.ToString()] = lstUserEmails[i];
                                        dtRow[CEnumerator.Mail.CUserDetails.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.BCC;
                                        oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(dtRow);
                                    }
                                }
                            }
                        }
                        else if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.MailContentType.JOB_SPECIFIC)
                        {
                            // The tables are created before the template lookup, so a later
                            // failure still leaves them in oDsMailSchema.
                            appMail.GetInputSchema(CEnumerator.Mail.Operations.INSERT, ref oDsMailSchema);

                            lstParameters = new List<string>();
                            // As in the FIXED branch, only the first object id selects the
                            // template.
                            lstParameters.Add(oMailList.mailHeader.OBJECT_ID[0].ToString());


                            lstSqlQueries = new List<string>();
                            // The same query 271, restricted to the template id field.
                            lstSqlQueries.Add(SQLBank.CSQLManager.FilterFields(SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.COMMON, 271, lstParameters), "ORDER_RESOURCE_MAIL_TEMPLATE_ID"));
                            dsTemplates = new DataSet();
                            // With a null or empty result, the id stays -1 and no text is fetched.
                            dsTemplates = dbManager.GetData(lstSqlQueries);
                            if (dsTemplates != null && dsTemplates.Tables.Count > 0 && dsTemplates.Tables[0].Rows.Count > 0)
                                int.TryParse(dsTemplates.Tables[0].Rows[0]["ORDER_RESOURCE_MAIL_TEMPLATE_ID"].ToString(), out iOrderResourceMailTemplateId);
                            // Unlike the FIXED branch, there is no default text here. Without a
                            // configured template, the subject stays empty and no row is written.
                            if (iOrderResourceMailTemplateId > 0)
                            {
                                // Returns -1 at once when the configured lookup fails. The subject
                                // and body stay empty otherwise only if the helper leaves them so.
                                if ((int)GetConfiguredMail(iOrderResourceMailTemplateId, CEnumerator.Objects.USER_MGMT, oMailList.mailHeader.OBJECT_ID[0], oMailList.mailHeader.SUB_OBJECT_ID, ref sSubject, ref sMessage) == -1)
                                    return enReturnCode;
                            }
                            // This header row carries only process id, subject, body and
                            // BATCH_MAIL_ID 0. No recipients are added in this branch.
                            if (!String.IsNullOrEmpty(sSubject) && !String.IsNullOrEmpty(sMessage))
                            {
                                // Built from INPUT_MAIN like the FIXED header, but without
                                // OPERATION_ID, PRIORITY, OBJECT_ID or OBJECT_TYPE.
                                dtRow = oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIN.ToString()].NewRow();
                                dtRow[CEnumerator.Mail.DataFields.PROCESS_ID.ToString()] = iModuleId;
                                dtRow[CEnumerator.Mail.DataFields.SUBJECT.ToString()] = sSubject;
                                dtRow[CEnumerator.Mail.DataFields.MESSAGE.ToString()] = sMessage;
                                // BATCH_MAIL_ID is set to 0 here and is not set in the FIXED
                                // branches.
                                dtRow[CEnumerator.Mail.InputExter.BATCH_MAIL_ID.ToString()] = 0;
                                // This branch ends after the header row; any internal or external
                                // users in the request are ignored.
                                oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIN.ToString()].Rows.Add(dtRow);
                            }
                        }
                        // Leaves the compilation-request case. The SUCCESS assignment after the
                        // switch runs next.
                        break;
                    // The three HR form batch outcomes share one path. They always use the default
                    // text and never look up a configured template.
                    case (int)CEnumerator.Project.MailSubOperations.HR_FORM_BATCH_APPROVAL:
                    // Rejection and resubmission share the approval path exactly. The
                    // sub-operation is told apart only by the SUB_OPERATION_ID copied into the
                    // header.
                    case (int)CEnumerator.Project.MailSubOperations.HR_FORM_BATCH_REJECTION:
                    case (int)CEnumerator.Project.MailSubOperations.HR_FORM_BATCH_RESUBMISSION:
                        // Only FIXED content is handled. Other content types add no tables or rows
                        // and still return SUCCESS.
                        if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.MailContentType.FIXED)
                        {
                            // Creates the input tables before any rows are added. Skipping this
                            // would leave the table lookups below without their tables.
                            appMail.GetInputSchema(CEnumerator.Mail.Operations.INSERT, ref oDsMailSchema);
                            // A -1 here aborts with -1 before any row is written.
                            if ((int)GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == -1)
                                return enReturnCode;
                            // An empty subject or body skips all rows but still ends in SUCCESS.
                            if (!String.IsNullOrEmpty(sSubject) && !String.IsNullOrEmpty(sMessage))
                            {
                                // The header columns match the FIXED compilation-request row,
                                // including PRIORITY 0 and the first object id.
                                dtRow = oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIN.ToString()].NewRow();
                                dtRow[CEnumerator.Mail.DataFields.PROCESS_ID.ToString()] = iModuleId;
                                dtRow[CEnumerator.Mail.DataFields.SUBJECT.ToString()] = sSubject;
                                dtRow[CEnumerator.Mail.DataFields.MESSAGE.ToString()] = sMessage;
                                dtRow[CEnumerator.Project.DataFields.OPERATION_ID.ToString()] = iOperation;
                                dtRow[CEnumerator.Mail.DataFields.PRIORITY.ToString()] = 0;
                                dtRow[CEnumerator.Project.DataFields.OBJECT_ID.ToString()] = oMailList.mailHeader.OBJECT_ID[0];
                                dtRow[CEnumerator.Project.DataFields.OBJECT_TYPE.ToString()] = (int)CEnumerator.Modules.USER_MGMT;
                                dtRow[CEnumerator.Mail.DataFields.EXT_MAIL_TYPE.ToString()] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                // The actual batch sub-operation (approval, rejection or
                                // resubmission) is recorded here, because the text path is shared.
                                dtRow[CEnumerator.Project.DataFields.SUB_OPERATION_ID.ToString()] = oMailList.mailHeader.SUB_OPERATION_ID;
                                oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIN.ToString()].Rows.Add(dtRow);
                                // Recipient handling matches the compilation-request branch: modes
                                // 0/1/2 map to TO/CC/BCC, and logins are resolved per mode.
                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    lstUserIds = new List<int>();
                                    lstUserIds = (from x in oMailList.mailInternalUsers
                                                  where x.MAIL_MODE == 0
                                                  select x.USER_ID).Distinct().ToList();
                                    if (lstUserIds.Count > 0)
                                    {
                                        dsUsers = new DataSet();
                                        lstParameters = new List<string>();
                                        lstParameters.Add(string.Join(",", lstUserIds.ToList()));
                                        // Query 243 again, with the TO ids of this request.
                                        dsUsers = dbManager.GetData(SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 243, lstParameters));
                                        if (dsUsers != null && dsUsers.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < dsUsers.Tables[0].Rows.Count; i++)
                                            {
                                                dtRow = oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                dtRow[CEnumerator.Mail.InputMlsInt.PROCESS_ID.ToString()] = iModuleId;
                                                dtRow[CEnumerator.Mail.InputMlsInt.LOGIN_NAME.ToString()] = dsUsers.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                dtRow[CEnumerator.Mail.CUserDetails.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.TO;
                                                oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(dtRow);
                                            }
                                        }
                                    }

                                    // CC recipients (MAIL_MODE 1).
                                    lstUserIds = new List<int>();
                                    lstUserIds = (from x in oMailList.mailInternalUsers
                                                  where x.MAIL_MODE == 1
                                                  select x.USER_ID).Distinct().ToList();
                                    if (lstUserIds.Count > 0)
                                    {
                                        dsUsers = new DataSet();
                                        lstParameters = new List<string>();
                                        lstParameters.Add(string.Join(",", lstUserIds.ToList()));
                                        // CC logins. As in the other branch, only the first result
                                        // table is read.
                                        dsUsers = dbManager.GetData(SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 243, lstParameters));
                                        if (dsUsers != null && dsUsers.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < dsUsers.Tables[0].Rows.Count; i++)
                                            {
                                                dtRow = oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                dtRow[CEnumerator.Mail.InputMlsInt.PROCESS_ID.ToString()] = iModuleId;
                                                dtRow[CEnumerator.Mail.InputMlsInt.LOGIN_NAME.ToString()] = dsUsers.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                dtRow[CEnumerator.Mail.CUserDetails.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.CC;
                                                oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(dtRow);
                                            }
                                        }
                                    }

                                    // BCC recipients (MAIL_MODE 2).
                                    lstUserIds = new List<int>();
                                    lstUserIds = (from x in oMailList.mailInternalUsers
                                                  where x.MAIL_MODE == 2
                                                  select x.USER_ID).Distinct().ToList();
                                    if (lstUserIds.Count > 0)
                                    {
                                        dsUsers = new DataSet();
                                        lstParameters = new List<string>();
                                        lstParameters.Add(string.Join(",", lstUserIds.ToList()));
                                        // BCC logins go into the same internal recipients table
                                        // with the BCC mode.
                                        dsUsers = dbManager.GetData(SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 243, lstParameters));
                                        if (dsUsers != null && dsUsers.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < dsUsers.Tables[0].Rows.Count; i++)
                                            {
                                                dtRow = oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].NewRow();
                                                dtRow[CEnumerator.Mail.InputMlsInt.PROCESS_ID.ToString()] = iModuleId;
                                                dtRow[CEnumerator.Mail.InputMlsInt.LOGIN_NAME.ToString()] = dsUsers.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                dtRow[CEnumerator.Mail.CUserDetails.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.BCC;
                                                oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_INTERNAL.ToString()].Rows.Add(dtRow);
                                            }
                                        }
                                    }
                                }

                                // External addresses are written as given, de-duplicated within
                                // each mode.
                                if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                {
                                    // External addresses follow the same three mode passes as in
                                    // the compilation-request branch.
                                    List<string> lstUserEmails = new List<string>();

                                    lstUserEmails = new List<string>();
                                    // TO pass: addresses with MAIL_MODE 0.
                                    lstUserEmails = (from x in oMailList.mailExternalUsers
                                                     where x.MAIL_MODE == 0
                                                     select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int i = 0; i < lstUserEmails.Count; i++)
                                    {
                                        dtRow = oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        dtRow[CEnumerator.Mail.InputMlsExt.PROCESS_ID.ToString()] = iModuleId;
                                        dtRow[CEnumerator.Mail.InputMlsExt.EXTERNAL_MAIL_ID.ToString()] = lstUserEmails[i];
                                        dtRow[CEnumerator.Mail.CUserDetails.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.TO;
                                        oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(dtRow);
                                    }

                                    // CC pass: addresses with MAIL_MODE 1.
                                    lstUserEmails = new List<string>();
                                    lstUserEmails = (from x in oMailList.mailExternalUsers
                                                     where x.MAIL_MODE == 1
                                                     select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int i = 0; i < lstUserEmails.Count; i++)
                                    {
                                        dtRow = oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        dtRow[CEnumerator.Mail.InputMlsExt.PROCESS_ID.ToString()] = iModuleId;
                                        dtRow[CEnumerator.Mail.InputMlsExt.EXTERNAL_MAIL_ID.ToString()] = lstUserEmails[i];
                                        dtRow[CEnumerator.Mail.CUserDetails.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.CC;
                                        oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(dtRow);
                                    }

                                    // BCC pass: addresses with MAIL_MODE 2.
                                    lstUserEmails = new List<string>();
                                    lstUserEmails = (from x in oMailList.mailExternalUsers
                                                     where x.MAIL_MODE == 2
                                                     select x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int i = 0; i < lstUserEmails.Count; i++)
                                    {
                                        dtRow = oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].NewRow();
                                        dtRow[CEnumerator.Mail.InputMlsExt.PROCESS_ID.ToString()] = iModuleId;
                                        dtRow[CEnumerator.Mail.InputMlsExt.EXTERNAL_MAIL_ID.ToString()] = lstUserEmails[i];
                                        dtRow[CEnumerator.Mail.CUserDetails.MAIL_MODE.ToString()] = (int)CEnumerator.Mail.MailMode.BCC;
                                        oDsMailSchema.Tables[CEnumerator.Mail.DataTables.INPUT_MAIL_RECIPIENTS_EXTERNAL.ToString()].Rows.Add(dtRow);
                                    }
                                }
                            }
                        }
                        // Ends the HR batch case. No default label exists, so unmatched
                        // sub-operations skip straight to SUCCESS.
                        break;
                }
                #endregion

                // Reached whenever no early return or exception occurred, including when no rows
                // were added.
                enReturnCode = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception err)
            {
                // Any exception, including a null PROCESS_ID or a missing LOGIN_NAME column, is
                // turned into a logged message. The -1 return code is kept. Rows added before the
                // failure stay in oDsMailSchema.
                sMessageToLog = new System.Collections.Generic.List<string>();
                // Only the exception message is kept, not its type or stack trace.
                sMessageToLog.Add(err.Message);
                // Message 1 of OPERATIONMGMT carries the error text into moBaton.Messages, where
                // the caller can read it.
                moBaton.Messages.Add(MessagesBank.CMsgManager.GetMessage(CEnumerator.Modules.OPERATIONMGMT, 1, sMessageToLog), "");
            }
            finally
            {
                // Runs on every path, including early returns, so START is always paired with an
                // EXIT trace.
                oWrenchTrace.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                // Drops local references only. oDsMailSchema is not touched and keeps whatever
                // tables and rows were added.
                oWrenchTrace = null;
                sMessageToLog = null;
                appMail = null;
                lstParameters = null;
                lstSqlQueries = null;
            }
            // Returns SUCCESS only if the end of the try was reached. Otherwise it returns -1,
            // from validation, a failed text lookup or the catch.
            return enReturnCode;
        }
    }
}
