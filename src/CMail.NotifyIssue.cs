/*
 * Builds the input DataSet for an issue notification mail from a MailList request, filling the
 * caller's oDsMailSchema by reference without sending anything itself. NotifyIssue first checks
 * the header, then picks a text source by sub-operation. Field-change events use GetDefaultMail,
 * while notification trigger and reminder events use a template found through NOTIFICATION_CONFIG
 * and GetConfiguredMail. In HTML mode it asks GetInputSchema for a single-mail layout and adds one
 * INPUT_MAIN row. It then adds internal recipients, resolved to login names by a database query,
 * and external addresses as given, each split into To, CC and BCC. The outcome is reported through
 * the returned code and messages added to moBaton.Messages, and diagnostics entry and exit are
 * logged around the work.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;

using Newtonsoft.Json;

using Wrench_DataContract;
using Wrench_DataContract.Mail;
using Wrench_Utilities;

using Wrench_Shared;


using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_Radar;
using static Wrench_Shared.CEnumerator.IssueList;
using System.Data;
using Microsoft.Exchange.WebServices.Data;
using System.Net.Mime;

namespace PelvaNix
{
    public partial class CMail
	{
        #region Notify

        /// <summary>
        /// Returns Success after rows are added to oDsMailSchema, and also when the sub-operation
        /// or content type matches no branch, leaving the schema as it was. Returns Failed on
        /// invalid input, when building the mail text fails, or when an exception is caught. The
        /// caller owns oDsMailSchema. It is passed by ref so GetInputSchema can reshape or replace
        /// it before rows are appended.
        /// </summary>
        private CEnumerator.ReturnCode NotifyIssue(MailList oMailList, ref DataSet oDsMailSchema)
        {
            // Created before the try so that finally can always log Exit and release it, even if
            // setup inside the try throws.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> lstTokens = new List<string>();
            System.Collections.Generic.List<int> processIds = new System.Collections.Generic.List<int>();
            List<string> loginIds = new List<string>();
            // Starts as Failed so the early validation returns report failure without setting it.
            // Only the end of the try sets Success.
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.Failed;

            int iOPId = -1;
            string sSubject = string.Empty;
            string sMessage = string.Empty;
            // The default of 1 is overwritten from oMailList.PROCESS_ID before any row is built.
            // Every row added below carries this one value, so main and recipient rows share a
            // PROCESS_ID.
            int iProcessID = 1;

            DataRow oRow = null;
            string sQuery = string.Empty;
            DataSet oDs = null;
            string[] arrSubOperationID = new string[2];
            CEnumerator.IssueList.MailSubOperations MailSubOperationName;
            System.Collections.Generic.List<int> lstIDs = null;
            System.Collections.Generic.List<string> lstEMails = null;
            // Stays -1 unless GetFieldValue sets it. Only a value above zero leads to a configured
            // mail being built.
            int iMailTemplateID = -1;

            DataSet oParms = null;

            try
            {

                // Logged inside the try. The Exit call in finally runs on every return path below,
                // including the early validation returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBManager = new CDBManager(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                DataSet oDsRecord = new DataSet();
                System.Collections.Generic.List<int> lstWorkGroupID = new List<int>();

                // A null list, a null header, a null or empty OBJECT_ID list, or a
                // SUB_OPERATION_ID below 1 are all rejected with Mail message 2 before the schema
                // is touched. The HTML branches later read OBJECT_ID[0], and the empty check keeps
                // that read in range.
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 2, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                    return eRC;
                }
    
                // Only HTML mail needs recipients here. HTML with both user lists null or empty
                // fails, while Text content skips this check because the text path adds no
                // recipient rows.
                if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.ContentType.HTML)
                {
                    if ((oMailList.mailInternalUsers == null || oMailList.mailInternalUsers.Count == 0) && (oMailList.mailExternalUsers == null || oMailList.mailExternalUsers.Count == 0))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 2, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed);
                        return eRC;
                    }
                }

                // Header IDs are captured once and copied into the INPUT_MAIN row of whichever
                // branch runs.
                iProcessID = (int)oMailList.PROCESS_ID;
                iOPId = (int)oMailList.mailHeader.OPERATION_ID;
                // The raw integer is cast straight to the enum. A value that matches none of the
                // cases below drops out of the switch and still ends in Success with nothing
                // added.
                MailSubOperationName = (CEnumerator.IssueList.MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID;
                switch (MailSubOperationName)
                {
                    // Field-change events share one path. Their subject and body come from
                    // GetDefaultMail, built from the header rather than from a stored template.
                    case CEnumerator.IssueList.MailSubOperations.ResourceChange:
                    case CEnumerator.IssueList.MailSubOperations.StatusChange:
                    case CEnumerator.IssueList.MailSubOperations.AssignUser:
                    case CEnumerator.IssueList.MailSubOperations.UnassignUser:
                    case CEnumerator.IssueList.MailSubOperations.MileStoneChange:
                    case CEnumerator.IssueList.MailSubOperations.CategoryChange:
                    case CEnumerator.IssueList.MailSubOperations.RCAChange:
                    case CEnumerator.IssueList.MailSubOperations.SubCategoryChange:
                        {
                            if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.ContentType.HTML)
                            {
                                // The SingleMail layout is requested before any row is made. The
                                // INPUT_MAIN and recipient tables indexed below must exist on the
                                // schema after this call, or the indexing throws into the catch.
                                GetInputSchema(CEnumerator.Mail.Operations.SingleMail, ref oDsMailSchema);
                                
                                // A Failed result returns before any row is added, so only what
                                // GetInputSchema set up remains in the schema.
                                eRC = GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage);
                                if (eRC == CEnumerator.ReturnCode.Failed) return eRC;

                                oRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                oRow["PROCESS_ID"] = iProcessID;
                                oRow["SUBJECT"] = sSubject;
                                oRow["MESSAGE"] = sMessage;
                                oRow["OPERATION_ID"] = iOPId;
                                oRow["SUB_OPERATION_ID"] = (int)MailSubOperationName;
                                oRow["PRIORITY"] = 0;
                                // Only the first OBJECT_ID is recorded, even when the header lists
                                // several, and OBJECT_TYPE is fixed to ISSUE.
                                oRow["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                oRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.ISSUE;
                                oRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oRow);

                                // Internal users arrive as numeric USER_IDs. Each mode's IDs are
                                // resolved to login names by a query, so one row is added per
                                // login returned, not per ID requested.
                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    // To
                                    lstIDs = new List<int>();
                                    // MAIL_MODE 0 selects To recipients. Distinct drops repeated
                                    // IDs within one mode, so USER_IDs [7, 7, 12] become [7, 12].
                                    // A user listed under both To and CC still gets a row in each.
                                    lstIDs = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 0).Select(x => x.USER_ID).Distinct().ToList();
                                    if (lstIDs.Count > 0)
                                    {
                                        oDs = new DataSet();
                                        loginIds = new List<string>();
                                        // All IDs go in as a single token joined by commas, so [7,
                                        // 12] becomes "7,12", which GetSQL uses for the
                                        // GetUserEMailAddress query.
                                        loginIds.Add(string.Join(",", lstIDs.Select(x => x).ToList()));
                                        sQuery = CSQLManager.GetSQL(CEnumerator.Modules.Misc, (int)CEnumerator.Misc.GetUserEMailAddress, loginIds);

                                        // A null result, or one with no tables, adds no To rows
                                        // and is not treated as an error.
                                        oDs = oDBManager.GetData(sQuery);
                                        if(oDs != null && oDs.Tables.Count > 0)
                                        {
                                            // Only the first table and its LOGIN_NAME column are
                                            // read. The row stores the login name and no address.
                                            for (int i = 0; i < oDs.Tables[0].Rows.Count; i++)
                                            {
                                                oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                oRow["PROCESS_ID"] = iProcessID;
                                                oRow["LOGIN_NAME"] = oDs.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                oRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.TO;
                                                oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                            }
                                        }
                                        
                                    }

                                    // CC
                                    lstIDs = new List<int>();
                                    // Same steps as To, filtered on MAIL_MODE 1, with rows stamped
                                    // CC.
                                    lstIDs = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 1).Select(x => x.USER_ID).Distinct().ToList();
                                    if (lstIDs.Count > 0)
                                    {
                                        oDs = new DataSet();
                                        loginIds = new List<string>();
                                        loginIds.Add(string.Join(",", lstIDs.Select(x => x).ToList()));
                                        sQuery = CSQLManager.GetSQL(CEnumerator.Modules.Misc, (int)CEnumerator.Misc.GetUserEMailAddress, loginIds);

                                        oDs = oDBManager.GetData(sQuery);
                                        if (oDs != null && oDs.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < oDs.Tables[0].Rows.Count; i++)
                                            {
                                                oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                oRow["PROCESS_ID"] = iProcessID;
                                                oRow["LOGIN_NAME"] = oDs.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                oRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.CC;
                                                oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                            }
                                        }
                                    }

                                    // BCC
                                    lstIDs = new List<int>();
                                    // MAIL_MODE 2 gives BCC. A mode value outside 0 to 2 matches
                                    // none of the three filters, so such users get no row.
                                    lstIDs = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 2).Select(x => x.USER_ID).Distinct().ToList();
                                    if (lstIDs.Count > 0)
                                    {
                                        oDs = new DataSet();
                                        loginIds = new List<string>();
                                        loginIds.Add(string.Join(",", lstIDs.Select(x => x).ToList()));
                                        sQuery = CSQLManager.GetSQL(CEnumerator.Modules.Misc, (int)CEnumerator.Misc.GetUserEMailAddress, loginIds);

                                        oDs = oDBManager.GetData(sQuery);
                                        if (oDs != null && oDs.Tables.Count > 0)
                                        {
                                            for (int i = 0; i < oDs.Tables[0].Rows.Count; i++)
                                            {
                                                oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                oRow["PROCESS_ID"] = iProcessID;
                                                oRow["LOGIN_NAME"] = oDs.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                oRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.BCC;
                                                oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                            }
                                        }
                                    }
                                }

                                // External recipients are plain addresses and go straight into
                                // INPUT_MAIL_RECIPIENTS_EXTERNAL without a lookup. They are split
                                // by the same 0, 1 and 2 MAIL_MODE values.
                                if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                {
                                    // To
                                    lstEMails = new List<string>();
                                    // Distinct uses the default string comparer, which is
                                    // case-sensitive, so "A@x" and "a@x" both stay as separate To
                                    // rows.
                                    lstEMails = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 0).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int i = 0; i < lstEMails.Count; i++)
                                    {
                                        oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                        oRow["PROCESS_ID"] = iProcessID;
                                        oRow["EXTERNAL_MAIL_ID"] = lstEMails[i];
                                        oRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.TO;
                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRow);
                                    }

                                    // CC
                                    lstEMails = new List<string>();
                                    // CC external addresses, deduplicated the same way.
                                    lstEMails = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 1).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int i = 0; i < lstEMails.Count; i++)
                                    {
                                        oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                        oRow["PROCESS_ID"] = iProcessID;
                                        oRow["EXTERNAL_MAIL_ID"] = lstEMails[i];
                                        oRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.CC;
                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRow);
                                    }

                                    // BCC
                                    lstEMails = new List<string>();
                                    // BCC external addresses, deduplicated the same way.
                                    lstEMails = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 2).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                    for (int i = 0; i < lstEMails.Count; i++)
                                    {
                                        oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                        oRow["PROCESS_ID"] = iProcessID;
                                        oRow["EXTERNAL_MAIL_ID"] = lstEMails[i];
                                        oRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.BCC;
                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRow);
                                    }
                                }
                            }
                            else if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.ContentType.Text)
                            {
                                GetInputSchema(CEnumerator.Mail.Operations.BatchMail, ref oDsMailSchema);

                                eRC = GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage);
                                if (eRC == CEnumerator.ReturnCode.Failed) return eRC;

                                // Unlike the SingleMail row, this row sets only PROCESS_ID,
                                // SUBJECT, MESSAGE and a BATCH_MAIL_ID of 0, with no operation,
                                // object or priority columns.
                                oRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                oRow["PROCESS_ID"] = iProcessID;
                                oRow["SUBJECT"] = sSubject;
                                oRow["MESSAGE"] = sMessage;
                                oRow["BATCH_MAIL_ID"] = 0;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oRow);
                            }
                        }
                        break;

                    // Notification trigger and reminder events build their text from a template
                    // configured per notification. Only HTML content is handled, so any other
                    // content type leaves the schema unchanged and still returns Success.
                    case CEnumerator.IssueList.MailSubOperations.NotificationTrigger:
                    case CEnumerator.IssueList.MailSubOperations.NotificationReminder:
                        {
                            if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.Mail.ContentType.HTML)
                            {
                                GetInputSchema(CEnumerator.Mail.Operations.SingleMail, ref oDsMailSchema);

                                oParms = new DataSet();
                                // On this path OBJECT_ID[0] is the NOTIFICATION_ID key for the
                                // config lookup. It is turned into a string for MakeParm with an
                                // Equal operator and a Number data type.
                                CSQLManager.MakeParm(ref oParms, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.Number, oMailList.mailHeader.OBJECT_ID[0].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // Reads MAIL_TEMPLATE_ID from NOTIFICATION_CONFIG into
                                // iMailTemplateID by reference.
                                oDBManager.GetFieldValue("NOTIFICATION_CONFIG", "MAIL_TEMPLATE_ID", ref iMailTemplateID, oParms);

                                // When no template ID above zero is found, no row is added to the
                                // schema, yet the method still returns Success.
                                if(iMailTemplateID > 0)
                                {
                                    // The template is filled for an ISSUE object, passing the
                                    // notification ID and the SUB_OBJECT_ID list. A Failed result
                                    // returns before any row is added.
                                    eRC = GetConfiguredMail(iMailTemplateID, CEnumerator.Objects.ISSUE, oMailList.mailHeader.OBJECT_ID[0], oMailList.mailHeader.SUB_OBJECT_ID, ref sSubject, ref sMessage);
                                    if (eRC == CEnumerator.ReturnCode.Failed) return eRC;
                                    // A signature with the current user's name from moBaton is
                                    // appended as HTML markup. HTML is the only content type that
                                    // reaches this line.
                                    sMessage += "<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>" + moBaton.sUserName + "</div>";

                                    oRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                    oRow["PROCESS_ID"] = iProcessID;
                                    oRow["SUBJECT"] = sSubject;
                                    oRow["MESSAGE"] = sMessage;
                                    oRow["OPERATION_ID"] = iOPId;
                                    oRow["SUB_OPERATION_ID"] = (int)MailSubOperationName;
                                    oRow["PRIORITY"] = 0;
                                    // Here the row's OBJECT_ID is the first SUB_OBJECT_ID, not
                                    // OBJECT_ID[0], because OBJECT_ID[0] holds the notification ID
                                    // on this path.
                                    oRow["OBJECT_ID"] = oMailList.mailHeader.SUB_OBJECT_ID[0];
                                    oRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.ISSUE;
                                    oRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;
                                    oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oRow);

                                    // The recipient handling below repeats the field-change path.
                                    // Internal IDs are resolved to login names per mode, and
                                    // external addresses are added directly.
                                    if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                    {
                                        // To
                                        lstIDs = new List<int>();
                                        // To recipients, deduplicated within the mode, then joined
                                        // into one comma-separated token for the lookup query.
                                        lstIDs = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 0).Select(x => x.USER_ID).Distinct().ToList();
                                        if (lstIDs.Count > 0)
                                        {
                                            oDs = new DataSet();
                                            loginIds = new List<string>();
                                            loginIds.Add(string.Join(",", lstIDs.Select(x => x).ToList()));
                                            sQuery = CSQLManager.GetSQL(CEnumerator.Modules.Misc, (int)CEnumerator.Misc.GetUserEMailAddress, loginIds);

                                            oDs = oDBManager.GetData(sQuery);
                                            if (oDs != null && oDs.Tables.Count > 0)
                                            {
                                                for (int i = 0; i < oDs.Tables[0].Rows.Count; i++)
                                                {
                                                    oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                    oRow["PROCESS_ID"] = iProcessID;
                                                    oRow["LOGIN_NAME"] = oDs.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                    oRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.TO;
                                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                                }
                                            }
                                        }

                                        // CC
                                        lstIDs = new List<int>();
                                        // CC recipients use the same query. Rows are stamped CC.
                                        lstIDs = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 1).Select(x => x.USER_ID).Distinct().ToList();
                                        if (lstIDs.Count > 0)
                                        {
                                            oDs = new DataSet();
                                            loginIds = new List<string>();
                                            loginIds.Add(string.Join(",", lstIDs.Select(x => x).ToList()));
                                            sQuery = CSQLManager.GetSQL(CEnumerator.Modules.Misc, (int)CEnumerator.Misc.GetUserEMailAddress, loginIds);

                                            oDs = oDBManager.GetData(sQuery);
                                            if (oDs != null && oDs.Tables.Count > 0)
                                            {
                                                for (int i = 0; i < oDs.Tables[0].Rows.Count; i++)
                                                {
                                                    oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                    oRow["PROCESS_ID"] = iProcessID;
                                                    oRow["LOGIN_NAME"] = oDs.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                    oRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.CC;
                                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                                }
                                            }
                                        }

                                        // BCC
                                        lstIDs = new List<int>();
                                        // BCC recipients use the same query. Rows are stamped BCC.
                                        lstIDs = oMailList.mailInternalUsers.Where(x => x.MAIL_MODE == 2).Select(x => x.USER_ID).Distinct().ToList();
                                        if (lstIDs.Count > 0)
                                        {
                                            oDs = new DataSet();
                                            loginIds = new List<string>();
                                            loginIds.Add(string.Join(",", lstIDs.Select(x => x).ToList()));
                                            sQuery = CSQLManager.GetSQL(CEnumerator.Modules.Misc, (int)CEnumerator.Misc.GetUserEMailAddress, loginIds);

                                            oDs = oDBManager.GetData(sQuery);
                                            if (oDs != null && oDs.Tables.Count > 0)
                                            {
                                                for (int i = 0; i < oDs.Tables[0].Rows.Count; i++)
                                                {
                                                    oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                    oRow["PROCESS_ID"] = iProcessID;
                                                    oRow["LOGIN_NAME"] = oDs.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                    oRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.BCC;
                                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                                }
                                            }
                                        }
                                    }

                                    // External addresses for the notification mail, split by
                                    // MAIL_MODE and deduplicated per mode, with no lookup.
                                    if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                    {
                                        // To
                                        lstEMails = new List<string>();
                                        lstEMails = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 0).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                        for (int i = 0; i < lstEMails.Count; i++)
                                        {
                                            oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                            oRow["PROCESS_ID"] = iProcessID;
                                            oRow["EXTERNAL_MAIL_ID"] = lstEMails[i];
                                            oRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.TO;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRow);
                                        }

                                        // CC
                                        lstEMails = new List<string>();
                                        lstEMails = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 1).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                        for (int i = 0; i < lstEMails.Count; i++)
                                        {
                                            oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                            oRow["PROCESS_ID"] = iProcessID;
                                            oRow["EXTERNAL_MAIL_ID"] = lstEMails[i];
                                            oRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.CC;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRow);
                                        }

                                        // BCC
                                        lstEMails = new List<string>();
                                        lstEMails = oMailList.mailExternalUsers.Where(x => x.MAIL_MODE == 2).Select(x => x.EXTERNAL_EMAIL_ID).Distinct().ToList();
                                        for (int i = 0; i < lstEMails.Count; i++)
                                        {
                                            oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                            oRow["PROCESS_ID"] = iProcessID;
                                            oRow["EXTERNAL_MAIL_ID"] = lstEMails[i];
                                            oRow["MAIL_MODE"] = (int)CEnumerator.Mail.MailMode.BCC;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRow);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }

                // Reached only when no branch returned early and nothing threw, which includes
                // sub-operations that match no case.
                eRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any exception lands here, including a missing table or column in oDsMailSchema
                // or in a query result. Rows added before the throw stay in oDsMailSchema, since
                // nothing removes them.
                eRC = CEnumerator.ReturnCode.Failed;
                lstTokens = new List<string>();
                lstTokens.Add(ex.Message);
                // The exception message is passed as the single token for Mail message 1. Unlike
                // the validation messages, this call gives no return-code argument.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, 1, lstTokens), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                // Runs after every return inside the try as well as after the catch, so Exit is
                // logged once per call.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // Only local references are cleared. The schema and its added rows remain with the
                // caller.
                oDiagnostics = null;
                lstTokens = null;
                loginIds = null;
            }

            // Returns Success, or Failed when the catch ran.
            return eRC;
        }
        #endregion
    }
}
