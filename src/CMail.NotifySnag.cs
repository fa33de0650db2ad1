/*
 * Turns a snag notification request into rows of a mail input dataset that a later send step
 * reads. The request is checked first, and then the sub-operation picks one of three paths. Two
 * paths look up a configured template through NOTIFICATION_CONFIG and GetConfiguredMail, and the
 * rest build subject and body with GetDefaultMail. Each path loads a schema into the caller's
 * dataset and adds a header row; the HTML paths also turn internal user ids into login names by
 * query and copy external addresses as given. Messages are reported through the shared moBaton,
 * and the method leaves through one label that logs the exit diagnosis.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Mail;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Financial;
using static Wrench_Shared.CEnumerator.Mail;
using static Wrench_Shared.CEnumerator.MailBee;
using static Wrench_Shared.CEnumerator.Radar;
using static Wrench_Shared.CEnumerator.SnagList;
using static Wrench_Utilities.CTools;
using RecepMode = Wrench_Shared.CEnumerator.Mail.RecipientMode;
using MailManager = Wrench_Shared.CEnumerator.MailManagerCodes;
namespace PelvaNix
{
    public partial class CMail
    {
        /// <summary>
        /// Builds the outgoing mail for a snag notification into oDsMailSchema: one INPUT_MAIN
        /// header row, plus internal and external recipient rows for each of TO, CC and BCC.
        /// Returns GetSuccessful or GetFailed, and on failure a message is added to
        /// moBaton.Messages. Nothing is sent here; the caller gets the filled dataset through the
        /// ref parameter.
        /// </summary>
        ReturnCode NotifySnag(MailList oMailList, ref DataSet oDsMailSchema)
        {
            // Created before the try, so the exit diagnosis at returncontrol can use it on every
            // path that reaches the label; a failure in this constructor is not caught by this
            // method.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            #region |   Variable Declaration    |
            // Used for both the NOTIFICATION_CONFIG lookup and the user login queries; it is
            // created inside the try, so a constructor failure there ends in the catch.
            CDBManager oDB = null;
            // Carries the parameters for the exception message; the catch replaces it with a
            // one-item list holding the exception text.
            List<string> sTrace = new List<string>();
            // Holds the criteria for the user query; each recipient mode replaces it with a new
            // list holding one joined id string.
            List<string> sCriteria = new List<string>();
            List<string> sParms = new List<string>();
            // eReturn starts at GetFailed so that the exception path, which never assigns it,
            // returns failure.
            ReturnCode eReturn = ReturnCode.GetFailed;
            // Stays -1 only when the method exits before OPERATION_ID is read; otherwise it is
            // copied into each HTML header row.
            int iOperationID = -1;
            // Filled through ref by GetConfiguredMail or GetDefaultMail; only one case runs per
            // call, so values from the two never mix.
            string sSubject = string.Empty;
            // The body can change after the template call, since the configured cases append a
            // signature to it.
            string sMessage = string.Empty;
            // This default is always replaced by PROCESS_ID before any row is built.
            int iProcessID = 1;
            // Reused for the header and for every recipient row; each use starts with NewRow on
            // the table it is then added to.
            DataRow oRow = null; ;

            string sEFMailId = string.Empty;
            DataSet dsResult = null;
            string[] sValues = new string[2];
            // Set once from SUB_OPERATION_ID and cast back to int for the header, so the stored
            // number equals the one received.
            SnagList.MailSubOperations eSubOperation;

            // Rebuilt for each of TO, CC and BCC from the internal recipient list.
            List<int> iUserIDs = null;
            // Rebuilt for each of TO, CC and BCC from the external recipient list.
            List<string> sMailIDs = null;

            // Starts at -1 so the template guard fails unless the NOTIFICATION_CONFIG lookup
            // writes a positive id.
            int iTemplateID = -1;
            // Carries the NOTIFICATION_ID filter for the template lookup.
            DataSet parms = null;

            #endregion
            // Validation, template lookup and row building all run inside one try, so an exception
            // anywhere there becomes a NOTIFY_SNAG_EXCEPTION message and a GetFailed result.
            try
            {
                // The Enter diagnosis is logged inside the try, and its matching Exit is logged at
                // returncontrol after the catch.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);

                // Receives the same moBaton as the diagnostics object, so database work shares the
                // caller's context.
                oDB = new CDBManager(ref moBaton);
                CUtility oUtil = new CUtility(ref moBaton);
                CTools oTool = new CTools(ref moBaton);

                // OBJECT_ID must hold at least one entry because every branch below reads
                // OBJECT_ID[0]. SUB_OPERATION_ID must be 1 or more before it is cast to
                // MailSubOperations. SUB_OBJECT_ID is not checked here, yet the
                // configured-template branches read SUB_OBJECT_ID[0].
                if (oMailList == null || oMailList.mailHeader == null || oMailList.mailHeader.OBJECT_ID == null || oMailList.mailHeader.OBJECT_ID.Count == 0 || oMailList.mailHeader.SUB_OPERATION_ID < 1)
                {
                    // The message goes into moBaton.Messages, which is how the caller learns why
                    // GetFailed came back.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MailManager,
                        (int)MailManager.Messages.NOTIFY_SNAG_HEADER_OBJECT_SUBOPERATION_MISSING));

                    eReturn = ReturnCode.GetFailed;
                    // This jumps past the switch to the shared exit, leaving eReturn at GetFailed.
                    goto returncontrol;
                }

                // Only HTML mail needs recipients up front, because plain-text mail takes the
                // batch path and never adds recipient rows. One non-empty list is enough, either
                // internal or external. This reuses the header-missing message rather than a
                // separate one.
                if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.MailBee.Enums.MailMessageBodyFormat.Html)
                {
                    // For example, a null internal list with one external address passes, while
                    // two empty lists fail.
                    if ((oMailList.mailInternalUsers == null || oMailList.mailInternalUsers.Count == 0) && (oMailList.mailExternalUsers == null || oMailList.mailExternalUsers.Count == 0))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MailManager,
                            (int)MailManager.Messages.NOTIFY_SNAG_HEADER_OBJECT_SUBOPERATION_MISSING));

                        eReturn = ReturnCode.GetFailed;
                        goto returncontrol;
                    }
                }

                // PROCESS_ID is nullable, and .Value throws when it has no value. That exception
                // ends in the catch block below, so the method returns GetFailed with the
                // exception text.
                iProcessID = oMailList.PROCESS_ID.Value;
                // OPERATION_ID is copied without any range check and lands in the OPERATION_ID
                // column of the HTML header rows.
                iOperationID = oMailList.mailHeader.OPERATION_ID;

                // Casting an int to an enum does not check the value. A sub-operation with no
                // matching case skips the switch and still reaches GetSuccessful with no rows
                // added.
                eSubOperation = (MailSubOperations)oMailList.mailHeader.SUB_OPERATION_ID;

                // At most one case runs. UserPasswordEMail and SnagMail use a configured template
                // keyed by OBJECT_ID[0], and the eight grouped labels further down use the default
                // template.
                switch (eSubOperation)
                {
                    // Configured-template path that adds a header and internal recipients only.
                    case MailSubOperations.UserPasswordEMail:
                        {
                            if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.MailBee.Enums.MailMessageBodyFormat.Html)
                            {
                                // The schema is loaded only for HTML. For this sub-operation,
                                // plain-text content adds nothing, and the method still reports
                                // success.
                                GetInputSchema(Mail.Operations.SendMail, ref oDsMailSchema);

                                // A fresh parameter set is made so that the filter holds only this
                                // NOTIFICATION_ID.
                                parms = new DataSet();

                                // In the configured-template cases, OBJECT_ID[0] is the key into
                                // NOTIFICATION_CONFIG, not the snag itself. The snag id is taken
                                // from SUB_OBJECT_ID[0] further down.
                                CSQLManager.MakeParm(ref parms, "NOTIFICATION_ID", DBManager.DataTypes.Int, oMailList.mailHeader.OBJECT_ID[0].ToString(), DBManager.DBOperators.Equals);
                                // The template id comes back through the ref argument. For
                                // example, a config row holding MAIL_TEMPLATE_ID 12 sets
                                // iTemplateID to 12 and the guard below passes, while 0 or the
                                // starting -1 fails it.
                                oDB.GetFieldValue("NOTIFICATION_CONFIG", "MAIL_TEMPLATE_ID", ref iTemplateID, parms);

                                // iTemplateID starts at -1. Unless the lookup sets it to a
                                // positive id, no header or recipient rows are added, yet the
                                // method still reports success.
                                if (iTemplateID > 0)
                                {
                                    // A template lookup failure stops before the header row is
                                    // added. Any schema tables loaded above stay in oDsMailSchema,
                                    // but they hold no rows from this call.
                                    if (GetConfiguredMail(iTemplateID, Objects.SNAG, oMailList.mailHeader.OBJECT_ID[0], oMailList.mailHeader.SUB_OBJECT_ID, ref sSubject, ref sMessage) == ReturnCode.GetFailed)
                                    {
                                        // This method adds no message of its own on this path
                                        // before returning GetFailed.
                                        eReturn = ReturnCode.GetFailed;
                                        goto returncontrol;
                                    }

                                    // Configured templates get a "Regards" signature with
                                    // moBaton.sUserName appended. The default-template cases below
                                    // add none, so any signature there must come from
                                    // GetDefaultMail.
                                    sMessage = sMessage + "<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>" + moBaton.sUserName + "</div>";

                                    // INPUT_MAIN and the recipient tables exist only after
                                    // GetInputSchema has filled oDsMailSchema. Building any row
                                    // before that call fails.
                                    oRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                    // Every row built in this call carries the same iProcessID,
                                    // the one column this code sets on both the header and the
                                    // recipient rows.
                                    oRow["PROCESS_ID"] = iProcessID;
                                    // The subject is stored as GetConfiguredMail returned it; only
                                    // the body gets the signature.
                                    oRow["SUBJECT"] = sSubject;
                                    oRow["MESSAGE"] = sMessage;
                                    oRow["OPERATION_ID"] = iOperationID;
                                    oRow["SUB_OPERATION_ID"] = (int)eSubOperation;
                                    // Every notification header is written with priority 0.
                                    oRow["PRIORITY"] = 0;
                                    // Configured-template mails store SUB_OBJECT_ID[0] as the
                                    // header object. The default-template cases store OBJECT_ID[0]
                                    // instead, because here OBJECT_ID[0] holds the notification
                                    // id.
                                    oRow["OBJECT_ID"] = oMailList.mailHeader.SUB_OBJECT_ID[0];
                                    // Each HTML header marks its object as a snag, whichever case
                                    // built it.
                                    oRow["OBJECT_TYPE"] = (int)Objects.SNAG;
                                    // EXT_MAIL_TYPE is passed through from the request header
                                    // unchanged.
                                    oRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;

                                    // The header is added before the recipient queries. If one of
                                    // those queries throws, the header row stays in oDsMailSchema
                                    // while the method returns GetFailed from the catch.
                                    oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oRow);

                                    // This sub-operation adds internal recipients only.
                                    // mailExternalUsers is passed the Html check above but is
                                    // never turned into recipient rows here.
                                    if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                    {
                                        iUserIDs = new List<int>();

                                        // Distinct removes repeat user ids within one mode only. A
                                        // user listed under both TO and CC gets one row for each
                                        // mode.
                                        iUserIDs = (oMailList.mailInternalUsers
                                               .Where(x => x.MAIL_MODE == (int)RecepMode.TO)
                                               .Select(x => x.USER_ID)).Distinct().ToList();

                                        // An empty mode skips the query, so no SQL is built from
                                        // an empty criterion.
                                        if (iUserIDs.Count > 0)
                                        {
                                            dsResult = new DataSet();

                                            sCriteria = new List<string>();
                                            // All ids for the mode go into one comma-separated
                                            // criterion, so one query covers them all; for example
                                            // ids 4, 9 and 4 become "4,9".
                                            sCriteria.Add(string.Join(",", iUserIDs.ToList()));

                                            // Rows come from whatever users the query returns. An
                                            // id with no matching user adds no recipient, and no
                                            // error is raised for it.
                                            dsResult = oDB.GetData(CSQLManager.GetSQL(Modules.Objects, (int)Objects.USER, sCriteria));
                                            // A null result, or a dataset with no tables, adds no
                                            // recipients for this mode and raises no error.
                                            if (dsResult != null)
                                            {
                                                if (dsResult.Tables.Count > 0)
                                                {
                                                    // Only the first table is read. For example, if ids
                                                    // 4 and 9 return two user rows, two TO rows are
                                                    // added, one for each login name.
                                                    for (int i = 0; i < dsResult.Tables[0].Rows.Count; i++)
                                                    {
                                                        oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                        oRow["PROCESS_ID"] = iProcessID;
                                                        // DBNull.ToString() returns an empty string, so a
                                                        // user row with a null LOGIN_NAME still adds a
                                                        // recipient row, with an empty name.
                                                        oRow["LOGIN_NAME"] = dsResult.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                        oRow["MAIL_MODE"] = (int)RecepMode.TO;
                                                        // Rows join the internal recipient table in TO, CC,
                                                        // BCC order, following the order of the three
                                                        // blocks.
                                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                                    }
                                                }
                                            }
                                        }

                                        // Each mode is filtered and queried on its own. This keeps
                                        // MAIL_MODE on every recipient row equal to the mode of
                                        // the query that produced it.
                                        iUserIDs = new List<int>();

                                        // Same flow as the TO block, filtered on CC.
                                        iUserIDs = (oMailList.mailInternalUsers
                                               .Where(x => x.MAIL_MODE == (int)RecepMode.CC)
                                               .Select(x => x.USER_ID)).Distinct().ToList();

                                        if (iUserIDs.Count > 0)
                                        {
                                            dsResult = new DataSet();

                                            sCriteria = new List<string>();
                                            sCriteria.Add(string.Join(",", iUserIDs.ToList()));

                                            // The criterion now holds only CC ids; for example, CC
                                            // entries for user 5 listed twice give the single
                                            // criterion "5".
                                            dsResult = oDB.GetData(CSQLManager.GetSQL(Modules.Objects, (int)Objects.USER, sCriteria));
                                            if (dsResult != null)
                                            {
                                                if (dsResult.Tables.Count > 0)
                                                {
                                                    for (int i = 0; i < dsResult.Tables[0].Rows.Count; i++)
                                                    {
                                                        oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                        oRow["PROCESS_ID"] = iProcessID;
                                                        oRow["LOGIN_NAME"] = dsResult.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                        // MAIL_MODE comes from the mode of this block and is
                                                        // not read from the query result.
                                                        oRow["MAIL_MODE"] = (int)RecepMode.CC;
                                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                                    }
                                                }
                                            }
                                        }

                                        iUserIDs = new List<int>();

                                        // Same flow for BCC; after this block, the recipients for
                                        // this sub-operation are complete.
                                        iUserIDs = (oMailList.mailInternalUsers
                                               .Where(x => x.MAIL_MODE == (int)RecepMode.BCC)
                                               .Select(x => x.USER_ID)).Distinct().ToList();

                                        if (iUserIDs.Count > 0)
                                        {
                                            dsResult = new DataSet();

                                            sCriteria = new List<string>();
                                            sCriteria.Add(string.Join(",", iUserIDs.ToList()));

                                            // Same user query, run with the BCC ids.
                                            dsResult = oDB.GetData(CSQLManager.GetSQL(Modules.Objects, (int)Objects.USER, sCriteria));
                                            if (dsResult != null)
                                            {
                                                if (dsResult.Tables.Count > 0)
                                                {
                                                    for (int i = 0; i < dsResult.Tables[0].Rows.Count; i++)
                                                    {
                                                        oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                        oRow["PROCESS_ID"] = iProcessID;
                                                        oRow["LOGIN_NAME"] = dsResult.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                        oRow["MAIL_MODE"] = (int)RecepMode.BCC;
                                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // The break ends the case whether or not the content was HTML or the
                            // template guard passed.
                            break;
                        }
                    // This follows the same flow as UserPasswordEMail, with external recipients
                    // added after the internal ones.
                    case MailSubOperations.SnagMail:
                        {
                            // As in UserPasswordEMail, non-HTML content adds nothing here and
                            // still ends in success.
                            if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.MailBee.Enums.MailMessageBodyFormat.Html)
                            {
                                GetInputSchema(Mail.Operations.SendMail, ref oDsMailSchema);

                                parms = new DataSet();

                                // OBJECT_ID[0] again keys the NOTIFICATION_CONFIG lookup.
                                CSQLManager.MakeParm(ref parms, "NOTIFICATION_ID", DBManager.DataTypes.Int, oMailList.mailHeader.OBJECT_ID[0].ToString(), DBManager.DBOperators.Equals);
                                oDB.GetFieldValue("NOTIFICATION_CONFIG", "MAIL_TEMPLATE_ID", ref iTemplateID, parms);

                                // Same template guard; without a positive id, neither internal nor
                                // external recipients are added.
                                if (iTemplateID > 0)
                                {
                                    if (GetConfiguredMail(iTemplateID, Objects.SNAG, oMailList.mailHeader.OBJECT_ID[0], oMailList.mailHeader.SUB_OBJECT_ID, ref sSubject, ref sMessage) == ReturnCode.GetFailed)
                                    {
                                        eReturn = ReturnCode.GetFailed;
                                        goto returncontrol;
                                    }

                                    // Same signature text as in UserPasswordEMail.
                                    sMessage = sMessage + "<br/><br/><br/><div style='margin:2px 10px;'>Regards,<br/>" + moBaton.sUserName + "</div>";

                                    oRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                    oRow["PROCESS_ID"] = iProcessID;
                                    oRow["SUBJECT"] = sSubject;
                                    oRow["MESSAGE"] = sMessage;
                                    oRow["OPERATION_ID"] = iOperationID;
                                    oRow["SUB_OPERATION_ID"] = (int)eSubOperation;
                                    oRow["PRIORITY"] = 0;
                                    // SUB_OBJECT_ID[0] is the snag here, as in UserPasswordEMail.
                                    oRow["OBJECT_ID"] = oMailList.mailHeader.SUB_OBJECT_ID[0];
                                    oRow["OBJECT_TYPE"] = (int)Objects.SNAG;
                                    oRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;

                                    oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oRow);

                                    // The internal block repeats the UserPasswordEMail steps mode
                                    // by mode.
                                    if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                    {
                                        iUserIDs = new List<int>();

                                        iUserIDs = (oMailList.mailInternalUsers
                                               .Where(x => x.MAIL_MODE == (int)RecepMode.TO)
                                               .Select(x => x.USER_ID)).Distinct().ToList();

                                        if (iUserIDs.Count > 0)
                                        {
                                            dsResult = new DataSet();

                                            sCriteria = new List<string>();
                                            sCriteria.Add(string.Join(",", iUserIDs.ToList()));

                                            dsResult = oDB.GetData(CSQLManager.GetSQL(Modules.Objects, (int)Objects.USER, sCriteria));
                                            if (dsResult != null)
                                            {
                                                if (dsResult.Tables.Count > 0)
                                                {
                                                    for (int i = 0; i < dsResult.Tables[0].Rows.Count; i++)
                                                    {
                                                        oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                        oRow["PROCESS_ID"] = iProcessID;
                                                        oRow["LOGIN_NAME"] = dsResult.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                        oRow["MAIL_MODE"] = (int)RecepMode.TO;
                                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                                    }
                                                }
                                            }
                                        }

                                        iUserIDs = new List<int>();

                                        iUserIDs = (oMailList.mailInternalUsers
                                               .Where(x => x.MAIL_MODE == (int)RecepMode.CC)
                                               .Select(x => x.USER_ID)).Distinct().ToList();

                                        if (iUserIDs.Count > 0)
                                        {
                                            dsResult = new DataSet();

                                            sCriteria = new List<string>();
                                            sCriteria.Add(string.Join(",", iUserIDs.ToList()));

                                            dsResult = oDB.GetData(CSQLManager.GetSQL(Modules.Objects, (int)Objects.USER, sCriteria));
                                            if (dsResult != null)
                                            {
                                                if (dsResult.Tables.Count > 0)
                                                {
                                                    for (int i = 0; i < dsResult.Tables[0].Rows.Count; i++)
                                                    {
                                                        oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                        oRow["PROCESS_ID"] = iProcessID;
                                                        oRow["LOGIN_NAME"] = dsResult.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                        oRow["MAIL_MODE"] = (int)RecepMode.CC;
                                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                                    }
                                                }
                                            }
                                        }

                                        iUserIDs = new List<int>();

                                        iUserIDs = (oMailList.mailInternalUsers
                                               .Where(x => x.MAIL_MODE == (int)RecepMode.BCC)
                                               .Select(x => x.USER_ID)).Distinct().ToList();

                                        if (iUserIDs.Count > 0)
                                        {
                                            dsResult = new DataSet();

                                            sCriteria = new List<string>();
                                            sCriteria.Add(string.Join(",", iUserIDs.ToList()));

                                            dsResult = oDB.GetData(CSQLManager.GetSQL(Modules.Objects, (int)Objects.USER, sCriteria));
                                            if (dsResult != null)
                                            {
                                                if (dsResult.Tables.Count > 0)
                                                {
                                                    for (int i = 0; i < dsResult.Tables[0].Rows.Count; i++)
                                                    {
                                                        oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                        oRow["PROCESS_ID"] = iProcessID;
                                                        oRow["LOGIN_NAME"] = dsResult.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                        oRow["MAIL_MODE"] = (int)RecepMode.BCC;
                                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // SnagMail, unlike UserPasswordEMail, also copies outside
                                    // addresses, which are stored as given with no user lookup.
                                    if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                    {
                                        // Distinct compares strings case-sensitively, so two
                                        // addresses that differ only in letter case both stay and
                                        // each gets its own row.
                                        sMailIDs = new List<string>();

                                        sMailIDs = (oMailList.mailExternalUsers
                                                    .Where(x => x.MAIL_MODE == (int)RecepMode.TO)
                                                    .Select(x => x.EXTERNAL_EMAIL_ID)).Distinct().ToList();

                                        // Each distinct address becomes one row; the text is not
                                        // checked for address format here.
                                        for (int i = 0; i < sMailIDs.Count; i++)
                                        {
                                            oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                            oRow["PROCESS_ID"] = iProcessID;
                                            // The input field EXTERNAL_EMAIL_ID maps to the
                                            // EXTERNAL_MAIL_ID column.
                                            oRow["EXTERNAL_MAIL_ID"] = sMailIDs[i];
                                            oRow["MAIL_MODE"] = (int)RecepMode.TO;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRow);
                                        }

                                        // Same step for CC addresses.
                                        sMailIDs = new List<string>();

                                        sMailIDs = (oMailList.mailExternalUsers
                                                    .Where(x => x.MAIL_MODE == (int)RecepMode.CC)
                                                    .Select(x => x.EXTERNAL_EMAIL_ID)).Distinct().ToList();

                                        for (int i = 0; i < sMailIDs.Count; i++)
                                        {
                                            oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                            oRow["PROCESS_ID"] = iProcessID;
                                            oRow["EXTERNAL_MAIL_ID"] = sMailIDs[i];
                                            oRow["MAIL_MODE"] = (int)RecepMode.CC;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRow);
                                        }

                                        sMailIDs = new List<string>();

                                        // Same step for BCC; an address listed under both TO and
                                        // BCC gets a row for each.
                                        sMailIDs = (oMailList.mailExternalUsers
                                                    .Where(x => x.MAIL_MODE == (int)RecepMode.BCC)
                                                    .Select(x => x.EXTERNAL_EMAIL_ID)).Distinct().ToList();

                                        for (int i = 0; i < sMailIDs.Count; i++)
                                        {
                                            oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                            oRow["PROCESS_ID"] = iProcessID;
                                            oRow["EXTERNAL_MAIL_ID"] = sMailIDs[i];
                                            oRow["MAIL_MODE"] = (int)RecepMode.BCC;
                                            oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRow);
                                        }
                                    }
                                }
                            }
                            // Ends SnagMail whether or not any rows were added.
                            break;
                        }
                    // These sub-operations share one path. HTML mail gets a full header with
                    // recipients, plain text gets a batch header, and any other content type adds
                    // nothing.
                    case MailSubOperations.AssignSnagMail:
                    // Every label in this group shares the block below, so adding a sub-operation
                    // here gives it the default-template path.
                    case MailSubOperations.UpdateSnagMail:
                    case MailSubOperations.SnagMailToUser:
                    case MailSubOperations.AssignSnagToLC:
                    case MailSubOperations.UpdateSnagToLC:
                    case MailSubOperations.SnagMailToConstructor:
                    case MailSubOperations.AssignSnagToCT:
                    case MailSubOperations.UpdateSnagToCT:
                        {
                            // The content type chooses between the SendMail and SendMailBatch
                            // schemas; other values fail both tests and add nothing.
                            if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.MailBee.Enums.MailMessageBodyFormat.Html)
                            {
                                // Loaded with the SendMail operation, the same as in the
                                // configured-template cases.
                                GetInputSchema(Mail.Operations.SendMail, ref oDsMailSchema);

                                // The default-template cases build subject and body from the
                                // header alone. No NOTIFICATION_CONFIG lookup happens, so there is
                                // no template id check here.
                                if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == ReturnCode.GetFailed)
                                {
                                    eReturn = ReturnCode.GetFailed;
                                    // The schema has already been loaded into oDsMailSchema before
                                    // this failure returns, but no rows have been added yet.
                                    goto returncontrol;
                                }

                                // Subject and body here come straight from GetDefaultMail, with no
                                // signature appended by this method.
                                oRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                oRow["PROCESS_ID"] = iProcessID;
                                oRow["SUBJECT"] = sSubject;
                                oRow["MESSAGE"] = sMessage;
                                oRow["OPERATION_ID"] = iOperationID;
                                // The stored sub-operation number shows which of the eight grouped
                                // labels produced the header.
                                oRow["SUB_OPERATION_ID"] = (int)eSubOperation;
                                oRow["PRIORITY"] = 0;
                                // These cases store OBJECT_ID[0] as the snag, in contrast to the
                                // configured-template cases above.
                                oRow["OBJECT_ID"] = oMailList.mailHeader.OBJECT_ID[0];
                                oRow["OBJECT_TYPE"] = (int)Objects.SNAG;
                                oRow["EXT_MAIL_TYPE"] = oMailList.mailHeader.EXT_MAIL_TYPE;

                                // As in the other cases, the header is added before any recipient
                                // query runs.
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oRow);

                                // The internal and external blocks are independent, and each runs
                                // only if its own list is non-empty.
                                if (oMailList.mailInternalUsers != null && oMailList.mailInternalUsers.Count > 0)
                                {
                                    iUserIDs = new List<int>();

                                    iUserIDs = (oMailList.mailInternalUsers
                                           .Where(x => x.MAIL_MODE == (int)RecepMode.TO)
                                           .Select(x => x.USER_ID)).Distinct().ToList();

                                    if (iUserIDs.Count > 0)
                                    {
                                        dsResult = new DataSet();

                                        sCriteria = new List<string>();
                                        sCriteria.Add(string.Join(",", iUserIDs.ToList()));

                                        // One query runs per mode in use, so a call with TO, CC
                                        // and BCC users runs up to three user queries.
                                        dsResult = oDB.GetData(CSQLManager.GetSQL(Modules.Objects, (int)Objects.USER, sCriteria));
                                        if (dsResult != null)
                                        {
                                            if (dsResult.Tables.Count > 0)
                                            {
                                                for (int i = 0; i < dsResult.Tables[0].Rows.Count; i++)
                                                {
                                                    oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                    oRow["PROCESS_ID"] = iProcessID;
                                                    oRow["LOGIN_NAME"] = dsResult.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                    oRow["MAIL_MODE"] = (int)RecepMode.TO;
                                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                                }
                                            }
                                        }
                                    }

                                    iUserIDs = new List<int>();

                                    iUserIDs = (oMailList.mailInternalUsers
                                           .Where(x => x.MAIL_MODE == (int)RecepMode.CC)
                                           .Select(x => x.USER_ID)).Distinct().ToList();

                                    if (iUserIDs.Count > 0)
                                    {
                                        dsResult = new DataSet();

                                        sCriteria = new List<string>();
                                        sCriteria.Add(string.Join(",", iUserIDs.ToList()));

                                        dsResult = oDB.GetData(CSQLManager.GetSQL(Modules.Objects, (int)Objects.USER, sCriteria));
                                        if (dsResult != null)
                                        {
                                            if (dsResult.Tables.Count > 0)
                                            {
                                                for (int i = 0; i < dsResult.Tables[0].Rows.Count; i++)
                                                {
                                                    oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                    oRow["PROCESS_ID"] = iProcessID;
                                                    oRow["LOGIN_NAME"] = dsResult.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                    oRow["MAIL_MODE"] = (int)RecepMode.CC;
                                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                                }
                                            }
                                        }
                                    }

                                    iUserIDs = new List<int>();

                                    iUserIDs = (oMailList.mailInternalUsers
                                           .Where(x => x.MAIL_MODE == (int)RecepMode.BCC)
                                           .Select(x => x.USER_ID)).Distinct().ToList();

                                    if (iUserIDs.Count > 0)
                                    {
                                        dsResult = new DataSet();

                                        sCriteria = new List<string>();
                                        sCriteria.Add(string.Join(",", iUserIDs.ToList()));

                                        dsResult = oDB.GetData(CSQLManager.GetSQL(Modules.Objects, (int)Objects.USER, sCriteria));
                                        if (dsResult != null)
                                        {
                                            if (dsResult.Tables.Count > 0)
                                            {
                                                for (int i = 0; i < dsResult.Tables[0].Rows.Count; i++)
                                                {
                                                    oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                                                    oRow["PROCESS_ID"] = iProcessID;
                                                    oRow["LOGIN_NAME"] = dsResult.Tables[0].Rows[i]["LOGIN_NAME"].ToString();
                                                    oRow["MAIL_MODE"] = (int)RecepMode.BCC;
                                                    oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(oRow);
                                                }
                                            }
                                        }
                                    }
                                }

                                // Runs even when the internal list was null, since the Html check
                                // accepts external recipients on their own.
                                if (oMailList.mailExternalUsers != null && oMailList.mailExternalUsers.Count > 0)
                                {
                                    sMailIDs = new List<string>();

                                    sMailIDs = (oMailList.mailExternalUsers
                                                .Where(x => x.MAIL_MODE == (int)RecepMode.TO)
                                                .Select(x => x.EXTERNAL_EMAIL_ID)).Distinct().ToList();

                                    // For example, TO addresses given as X, Y, X yield two rows, X
                                    // then Y, because Distinct keeps the order of first
                                    // occurrence.
                                    for (int i = 0; i < sMailIDs.Count; i++)
                                    {
                                        oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                        oRow["PROCESS_ID"] = iProcessID;
                                        oRow["EXTERNAL_MAIL_ID"] = sMailIDs[i];
                                        oRow["MAIL_MODE"] = (int)RecepMode.TO;
                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRow);
                                    }

                                    sMailIDs = new List<string>();

                                    sMailIDs = (oMailList.mailExternalUsers
                                                .Where(x => x.MAIL_MODE == (int)RecepMode.CC)
                                                .Select(x => x.EXTERNAL_EMAIL_ID)).Distinct().ToList();

                                    for (int i = 0; i < sMailIDs.Count; i++)
                                    {
                                        oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                        oRow["PROCESS_ID"] = iProcessID;
                                        oRow["EXTERNAL_MAIL_ID"] = sMailIDs[i];
                                        oRow["MAIL_MODE"] = (int)RecepMode.CC;
                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRow);
                                    }

                                    sMailIDs = new List<string>();

                                    // BCC comes last, so rows in INPUT_MAIL_RECIPIENTS_EXTERNAL
                                    // appear in TO, CC, BCC order.
                                    sMailIDs = (oMailList.mailExternalUsers
                                                .Where(x => x.MAIL_MODE == (int)RecepMode.BCC)
                                                .Select(x => x.EXTERNAL_EMAIL_ID)).Distinct().ToList();

                                    for (int i = 0; i < sMailIDs.Count; i++)
                                    {
                                        oRow = oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].NewRow();
                                        oRow["PROCESS_ID"] = iProcessID;
                                        oRow["EXTERNAL_MAIL_ID"] = sMailIDs[i];
                                        oRow["MAIL_MODE"] = (int)RecepMode.BCC;
                                        oDsMailSchema.Tables["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Rows.Add(oRow);
                                    }
                                }
                            }
                            else if (oMailList.mailHeader.CONTENT_TYPE == (int)CEnumerator.MailBee.Enums.MailMessageBodyFormat.PlainText)
                            {
                                // Plain text uses the SendMailBatch schema. That path writes only
                                // subject, body and BATCH_MAIL_ID 0, with no operation ids and no
                                // recipient rows, even when recipient lists were supplied.
                                GetInputSchema(Mail.Operations.SendMailBatch, ref oDsMailSchema);

                                // The default template serves plain text too; a failure here
                                // returns with the batch schema already loaded.
                                if (GetDefaultMail(oMailList.mailHeader, ref sSubject, ref sMessage) == ReturnCode.GetFailed)
                                {
                                    eReturn = ReturnCode.GetFailed;
                                    goto returncontrol;
                                }

                                // This INPUT_MAIN comes from the batch schema, and this code sets
                                // none of the OPERATION_ID, OBJECT_ID or PRIORITY columns that the
                                // HTML paths write.
                                oRow = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                // PROCESS_ID is written here, as on the HTML paths.
                                oRow["PROCESS_ID"] = iProcessID;
                                oRow["SUBJECT"] = sSubject;
                                oRow["MESSAGE"] = sMessage;
                                // BATCH_MAIL_ID is always written as 0 on this path.
                                oRow["BATCH_MAIL_ID"] = 0;
                                // One header row with no recipients is the whole plain-text
                                // result.
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(oRow);
                            }

                            // Ends the shared default-template case for both content types.
                            break;
                        }
                }

                // This line is also reached when no case matched, or when a configured case added
                // nothing. Success here means no failure occurred, not that a mail was built.
                eReturn = ReturnCode.GetSuccessful;
            }
            catch (Exception Ex)
            {
                // Only the exception message is kept for the user message, and the stack trace is
                // dropped.
                sTrace = new List<string> { Ex.Message };
                // The trace list passes the exception text as the only parameter of
                // NOTIFY_SNAG_EXCEPTION, and eReturn keeps its GetFailed value.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MailManager, (int)MailManager.Messages.NOTIFY_SNAG_EXCEPTION, sTrace));
            }
            // The validation failures, the template failures, the exception path and normal
            // completion all end here. This means the exit diagnosis is logged once for every
            // call.
            returncontrol:
            {
                // This runs after the catch, so an exception thrown while logging the exit is not
                // caught by this method.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);

                // Destroy Obj
                #region ===[ Dispose Variables ]===
                oDiag = null;
                // Only local references are cleared here; oDsMailSchema and its rows stay with the
                // caller.
                sTrace = null;
                sCriteria = null;
                sParms = null;
                #endregion
            }

            // GetSuccessful is returned only when the line after the switch ran; each goto and the
            // catch leave GetFailed.
            return eReturn;

        }
    }
}
