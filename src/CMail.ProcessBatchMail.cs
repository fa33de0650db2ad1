/*
 * Turns a queued batch of mails into outgoing mail and builds an empty table shape for
 * consolidated mail details. ProcessBatchMail reads the batch ID from the caller's INPUT_MAIN
 * table and loads the batch's member mails. It then decides between two paths. In one, the members
 * become one consolidated mail that is written or updated in the database and handed to
 * ProcessExternalMail under the batch ID. In the other, the members are detached from the batch
 * and handed over one by one. Each method brackets its work with a CDiagnostics write and end call
 * on the shared moBaton, which also collects the error messages a caller reads after a Failure
 * result.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Web;
using Wrench_Shared;
using Wrench_Utilities;
using DBManager = Wrench_Utilities.CDBManager;
using DBMail = Wrench_SQLBank.CSQLManager;
using DBConfig = Wrench_SQLBank.CSQLManager;
using ErrMsg = Wrench_MessageBank.CMsgManager;
using CTools = Wrench_Utilities.CTools;
using MessageType = Wrench_Shared.CEnumerator.MessageType;

namespace PelvaNix
{
    /// <summary>
    /// Defines the CMail class that contains Mail related methods to get Mail details
    /// used by Wrench
    /// </summary>
    public partial class CMail
    {
        #region ProcessBatchMail
        /// <summary>
        /// <para>(B) (S)</para>
        /// Generates batch mail from the batch of mails.
        /// </summary>
        /// <param name="oDsInput">The dataset containing the input parameters.</param>
        /// <returns>ReturnCode.Success of Successful Execution, ReturnCode else.</returns>
        public CEnumerator.ReturnCode ProcessBatchMail(ref DataSet oDsInput, bool bFailureMailRequired = true)
        {
            // Diagnostics start here and end in the finally block, so the early returns inside the
            // try block also record the end trigger.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DBManager oDBManager;
            // Starts as Failure and is set to Success only on the last line of the try block, so
            // every early "return iRetVal" and every caught exception reports Failure.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failure;
            int iBatchMailId = -1;
            DataSet oDsTemp = null;
            DataSet oDs, oDsTempBatchMail, oBatchMail = null, oReqUserics = null;

            List<string> oStatements, oStatementParams;
            string sProcessId = string.Empty;
            string sRecipients = string.Empty;
            string sSubject = string.Empty;
            string sDescription = string.Empty;
            string sMessage = string.Empty;
            string sBatchStatus = string.Empty;
            
            // Default subject prefix, kept when the configured SUBJECT_PREFIX is DBNull or when
            // its lookup throws.
            string sMailSubJectPrefix = "WRENCH : ";

            DataRow[] dr;
            int iIndx = 0;
            int iObjectId = -1, iObjectType = -1, iPriority = -1, iOperationId = -1;
            Match oMatch = null;
            string sSignInLink = string.Empty;
            string oSendMailApproveButtonUrl = string.Empty;
            CUtility oCUtil = null;
            CTools oCTools = null;

            string sReplacePath = string.Empty;
            string sDocUrl = string.Empty;
            int iObjectSubType = 0;
            int iSubOperationId = -1;
            int iCalendarId = -1;
            int nSubmit = 0;
            int iSelect = 0;
            // Used only to register the outbox request after a new consolidated mail has been
            // written.
            CUtility oCtl = new CUtility(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisWrite);

                // An ID that does not parse, or that parses to zero or below, is rejected here.
                if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BATCH_MAIL_ID"].ToString(), out iBatchMailId) ||
                    iBatchMailId <= 0)
                {
                    // Example: a BATCH_MAIL_ID of "0" or "x12" ends here with the Mail module's
                    // message 2, and the database is not touched.
                    moBaton.Messages.Add(ErrMsg.GetMessage(CEnumerator.Modules.Mail, 2), "", -1, -1, "", 1, null,
                        MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return iRetVal;
                }


                oDBManager = new DBManager(ref moBaton);
                // Encrypts the batch ID into the value that replaces every <BatchMailId>
                // placeholder in the message body.
                CCryptography oCypt = new CCryptography(ref moBaton);
                oCUtil = new CUtility(ref moBaton);
                oCTools = new CTools(ref moBaton);

                // Check for Prefix
                try
                {
                    oDBManager = new DBManager(ref moBaton);


                    oDsTemp = new DataSet();
                    // Any exception here is swallowed by the empty catch below, including an empty
                    // result where Rows[0] does not exist, so the default prefix stays in force.
                    oDsTemp = oDBManager.GetData(DBMail.GetSQL(CEnumerator.Modules.Mail,
                        (int)CEnumerator.MailSql.SELECT_MAIL_PREFIX_CONFIG), false);
                    if (oDsTemp.Tables[0].Rows[0]["SUBJECT_PREFIX"] != DBNull.Value)
                    {
                        sMailSubJectPrefix = oDsTemp.Tables[0].Rows[0]["SUBJECT_PREFIX"].ToString();
                    }
                }
                catch
                {
                    //added try catch since this wont take on upgrade
                }


                List<string> oMDs = new List<string>();
                oMDs = new List<string>();
                oMDs.Add(iBatchMailId.ToString());
                /// <summary>Mails Queued for Sending as Batch from Wrench_Mail<summary>
                oStatements = new List<string>();

                // Both queries take the batch ID. Table 0 holds one row per member mail with
                // MAIL_ID, RECIPIENTS, ATTACHMENT_COUNT, BATCH_EXIST and the object and operation
                // columns. Table 1 is read only for BATCH_RECIPIENTS_MATCH.
                oStatements.Add(DBMail.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.MailSql.SELECT_MAIL_FROM_MAIL_BOX, oMDs));
                    oStatements.Add(DBMail.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.MailSql.SELECT_BATCH_USER_FROM_MAIL_BOX, oMDs));

                oDs = new DataSet();
                oDs = oDBManager.GetData(oStatements, false);


                // When the batch has no member rows, this whole block is skipped and the method
                // still returns Success without writing anything.
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    sRecipients = oDs.Tables[0].Rows[0]["RECIPIENTS"].ToString();
                    // Single quotes are doubled to make a valid DataTable filter literal, so a
                    // value like a'b becomes 'a''b'. dr then holds every row whose RECIPIENTS
                    // equal the first row's.
                    dr = oDs.Tables[0].Select("RECIPIENTS = '" + sRecipients.Replace("'", "''") + "'");


                    sBatchStatus = oDs.Tables[0].Rows[0]["BATCH_RECIPIENTS"].ToString();
                    oDs.Tables[0].Select("BATCH_RECIPIENTS = '" + sBatchStatus.Replace("'", "''") + "'");


                    // Consolidated path if either no row has attachments, the batch is not yet
                    // stored and all rows share the first row's recipients, or the batch is stored
                    // and the match flag is 1. Example: three attachment-free mails all to the
                    // same address go here; one mismatched recipient sends all three to the else
                    // branch. Equals(1) only matches a boxed Int32 1.
                    if (((oDs.Tables[0].Select("ATTACHMENT_COUNT > 0").Length == 0 &&
                    oDs.Tables[0].Rows[0]["BATCH_EXIST"] == DBNull.Value &&
                    dr.Length == oDs.Tables[0].Rows.Count) ||
                    (oDs.Tables[0].Rows[0]["BATCH_EXIST"] != DBNull.Value &&
                    oDs.Tables[1].Rows[0]["BATCH_RECIPIENTS_MATCH"].Equals(1))))
                    {   // Attachment not exist
                        // A null BATCH_EXIST means a new consolidated mail is built. This branch
                        // is reached only through the first alternative above, so no member has
                        // attachments.
                        if (oDs.Tables[0].Rows[0]["BATCH_EXIST"] == DBNull.Value)
                        {


                            int.TryParse(oDs.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);

                            sSubject = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT"].ToString();
                            // Case-sensitive prefix test. With prefix "WRENCH : ", "Leave request"
                            // becomes "WRENCH : Leave request", an already prefixed subject is
                            // left alone, and "wrench : x" is prefixed again.
                            if (!sSubject.StartsWith(sMailSubJectPrefix))
                            {
                                sSubject = sMailSubJectPrefix + sSubject;
                            }

                            // Timesheet batches get a generated summary body instead of the
                            // caller's message or the members' texts.
                            if (iObjectType == (int)CEnumerator.Objects.Timesheet)
                            {
                                oDsTemp = new DataSet();
                                oBatchMail = new DataSet();
                                CEnumerator.ReturnCode iInfoFlag;
                                // Without a readable submission mode the method stops with Failure
                                // before any mail is written.
                                iInfoFlag = oDBManager.GetFieldValue<int>("CONFIG_TIMESHEET", "SUBMISSION_MODE", ref nSubmit);
                                if (iInfoFlag == CEnumerator.ReturnCode.Failure)
                                {
                                    moBaton.Messages.Add(ErrMsg.GetMessage(CEnumerator.Modules.Timesheet, (int)CEnumerator.Messages8.CONFIG_NOT_FOUND),
                                 "", -1, -1, "", 1, null, MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                                    return CEnumerator.ReturnCode.Failure;
                                }
                                // In PERIOD submission mode the summary also carries a week
                                // number. Any other mode carries only the total duration.
                                if (nSubmit == (int)CEnumerator.TimeSheetConfig.PERIOD)
                                {
                                    iSelect = (int)CEnumerator.FlexiFlag.YES;
                                }
                                else
                                {
                                    iSelect = (int)CEnumerator.FlexiFlag.NO;
                                }

                                sProcessId = string.Empty;

                                List<string> oCalendars = new List<string>();
                                oCalendars = new List<string>();
                                oCalendars.Add(moBaton.msLoginName);
                                // sProcessId is reused to hold the SQL text that selects the
                                // calendar assigned to the logged-in user.
                                sProcessId = DBConfig.GetSQL(CEnumerator.Modules.WorkPlan, (int)CEnumerator.WorkplanSql.SELECT_CALENDAR_OF_USER,oCalendars);
                                oBatchMail = oDBManager.GetData(sProcessId, false);

                                if (oBatchMail != null && oBatchMail.Tables.Count > 0 && oBatchMail.Tables[0].Rows.Count > 0)
                                {
                                    int.TryParse(oBatchMail.Tables[0].Rows[0]["CALENDAR_ID"].ToString(), out iCalendarId);
                                }
                                // Falls back to the system calendar when no user calendar row
                                // exists, since iCalendarId then stays -1. The same happens when
                                // CALENDAR_ID does not parse, since TryParse then leaves 0.
                                if (iCalendarId < 1)
                                {
                                    oDBManager.GetFieldValue<int>("SYS_CONFIG", "CALENDAR_ID", ref iCalendarId);
                                }



                                // The body always starts with the submitter line. The week and
                                // duration lines are added only when their queries return a
                                // non-empty value.
                                sMessage = "Submitted By : " + moBaton.msLoginName + "\r\n";

                                if (iSelect == (int)CEnumerator.FlexiFlag.YES)
                                {
                                    oStatements = new List<string>();
                                    oStatementParams = new List<string>();
                                    oStatementParams.Add(iBatchMailId.ToString());
                                    oStatementParams.Add(iCalendarId.ToString());
                                    oStatements.Add(DBMail.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.MailSql.GET_WEEK_NO_FROM_BATCH, oStatementParams));
                                    oStatementParams = new List<string>();
                                    oStatementParams.Add(iBatchMailId.ToString());
                                    oStatementParams.Add(iCalendarId.ToString());
                                    oStatements.Add(DBMail.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.MailSql.GET_TOT_DURAT_FRM_BATCH, oStatementParams));
                                    // Table 0 answers the week-number query and table 1 the
                                    // total-duration query. Example result: "Submitted By :
                                    // user1\r\nWeek Number : 12\r\nTotal Duration : 40\r\n".
                                    oBatchMail = oDBManager.GetData(oStatements, false);

                                    if (oBatchMail != null && oBatchMail.Tables.Count > 0 &&
                                        (oBatchMail.Tables[0].Rows.Count > 0 || oBatchMail.Tables[1].Rows.Count > 0))
                                    {
                                        if (oBatchMail.Tables[0].Rows.Count > 0 && oBatchMail.Tables[0].Rows[0]["WEEK_NUMBER"].ToString().Length > 0)
                                        {
                                            sMessage += "Week Number : " + oBatchMail.Tables[0].Rows[0]["WEEK_NUMBER"].ToString() + "\r\n";
                                        }
                                        if (oBatchMail.Tables[1].Rows.Count > 0 && oBatchMail.Tables[1].Rows[0]["DURATION"].ToString().Length > 0)
                                        {
                                            sMessage += "Total Duration : " + oBatchMail.Tables[1].Rows[0]["DURATION"].ToString() + "\r\n";
                                        }
                                    }
                                }
                                else
                                {
                                    oStatements = new List<string>();
                                    oStatementParams = new List<string>();

                                    oStatementParams.Add(iBatchMailId.ToString());
                                    oStatementParams.Add(iCalendarId.ToString());
                                    oStatements.Add(DBMail.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.MailSql.GET_TOT_DURAT_FRM_BATCH, oStatementParams));
                                    oBatchMail = oDBManager.GetData(oStatements, false);
                                    // With only one query in the list, the duration is read from
                                    // table 0 here rather than table 1.
                                    if (oBatchMail.Tables[0].Rows.Count > 0 &&
                                        oBatchMail.Tables[0].Rows[0]["DURATION"].ToString().Length > 0)
                                    {
                                        sMessage += "Total Duration : " + oBatchMail.Tables[0].Rows[0]["DURATION"].ToString() + "\r\n";
                                    }
                                }
                            }
                            else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Trim().Length > 0)
                            {
                                // The caller's message is used exactly as given. Trim serves only
                                // the blank test above.
                                sMessage = oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString();
                            }
                            else
                            {
                                // Joins every member's stored message text, each followed by a
                                // dashed separator line. A failed lookup returns Failure before
                                // anything is written, and a non-numeric MAIL_ID makes int.Parse
                                // throw into the catch below.
                                for (int iCount = 0; iCount < oDs.Tables[0].Rows.Count; iCount++)
                                {
                                    sDescription = string.Empty;
                                    if (GetMailMessage(int.Parse(oDs.Tables[0].Rows[iCount]["MAIL_ID"].ToString()), ref sDescription) !=
                                        CEnumerator.ReturnCode.Success)
                                    {
                                        return iRetVal;
                                    }
                                    else
                                    {
                                        sMessage += sDescription + "\n" + "-------------------------------------------------------------------------------------------------------------------------------" + "\n";
                                    }
                                }
                            }

                            oStatements = new List<string>(); ;
                            oDsTemp = new DataSet();
                            // The new mail row takes the batch ID as its own MAIL_ID, with the
                            // logged-in user as sender.
                            DBMail.MakeParm(ref oDsTemp, "MAIL_ID", CEnumerator.DBManager.DataTypes.Integer, iBatchMailId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            DBMail.MakeParm(ref oDsTemp, "MAIL_FROM", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                            DBMail.MakeParm(ref oDsTemp, "SUBJECT", CEnumerator.DBManager.DataTypes.Text, sSubject, CEnumerator.DBManager.DBOperators.Equals);
                            // Reads the object type from the first row again, overwriting whatever
                            // the timesheet or message steps left in iObjectType.
                            int.TryParse(oDs.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                            // Only when the first row's object type is 0 and there is a body are
                            // the per-object placeholders and the approve/reject-all buttons
                            // processed.
                            if (iObjectType == 0 && sMessage.Length > 0)
                            {
                                for (int iCount = 0; iCount < oDs.Tables[0].Rows.Count; iCount++)
                                {
                                    oSendMailApproveButtonUrl = string.Empty;
                                    int.TryParse(oDs.Tables[0].Rows[iCount]["OBJECT_ID"].ToString(), out iObjectId);
                                    // iObjectType is overwritten for each row, so after the loop
                                    // it holds the last row's type, and that value is what the
                                    // OBJECT_TYPE parameter below receives.
                                    int.TryParse(oDs.Tables[0].Rows[iCount]["OBJECT_TYPE"].ToString(), out iObjectType);
                                    int.TryParse(oDs.Tables[0].Rows[iCount]["OBJECT_SUB_ID"].ToString(), out iObjectSubType);

                                    GetMailSendApproveRejectButton(iObjectId, iObjectType, iObjectSubType, ref oSendMailApproveButtonUrl);
                                    // Example: for OBJECT_ID 42, the empty tag pair
                                    // "<doc42></doc42>" is replaced by the markup
                                    // GetMailSendApproveRejectButton returned. A body without that
                                    // pair is left unchanged.
                                    sMessage = sMessage.Replace("<doc" + iObjectId + "></doc" + iObjectId + ">", oSendMailApproveButtonUrl);
                                }

                                // sDocUrl is filled for the native server. When it comes back
                                // empty, the approve/reject-all step and this inner placeholder
                                // replacement are skipped.
                                oCUtil.GetAtomURL(oCTools.GetNativeServerID(), ref sReplacePath, ref sDocUrl);
                                if (sDocUrl.Length > 0)
                                {
                                    oDsTemp = new DataSet();
                                    ManageMailSendApproveRejectAllButton(ref sMessage, sDocUrl);
                                    sSignInLink = oCypt.EncryptString(iBatchMailId.ToString());
                                    if (iBatchMailId > 0 && sMessage.Length > 0)
                                    {
                                        sMessage = sMessage.Replace("<BatchMailId>", HttpUtility.UrlEncode(sSignInLink));
                                    }
                                }
                            }
                            // Covers the paths where the block above did not run. Where it did
                            // run, no <BatchMailId> placeholder is left, so this replace changes
                            // nothing.
                            sSignInLink = oCypt.EncryptString(iBatchMailId.ToString());
                            if (iBatchMailId > 0 && sMessage.Length > 0)
                            {
                                sMessage = sMessage.Replace("<BatchMailId>", HttpUtility.UrlEncode(sSignInLink));
                            }
                            // RightToLeft with IgnoreCase finds the last closing body tag in any
                            // letter case. For "<html><body>Hi</body></html>", the grey "Mail
                            // Identifier" paragraph is inserted just before "</body>".
                            oMatch = Regex.Match(sMessage, "</BODY>", RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
                            if (sMessage.Length > 0 && oMatch.Success)
                            {
                                sMessage = sMessage.Substring(0, oMatch.Index) + "<p style='color: #D3D3D3;font-size: 9px;text-align:right;'>Mail Identifier: "
                                    + iBatchMailId.ToString() + "</p>" + sMessage.Substring(oMatch.Index);
                            }
                            else
                            {
                                // With no closing body tag, as in a plain-text body, the
                                // identifier paragraph is appended at the end. An empty body ends
                                // up holding only that paragraph.
                                sMessage = sMessage + "<p style='color: #D3D3D3;font-size: 9px;text-align:right;'>Mail Identifier: "
                                    + iBatchMailId.ToString() + "</p>";
                            }

                            DBMail.MakeParm(ref oDsTemp, "MESSAGE", CEnumerator.DBManager.DataTypes.Text, sMessage, CEnumerator.DBManager.DBOperators.Equals);
                            oCTools = new CTools(ref moBaton);
                            // DATE_SENT is taken at date accuracy from the tools helper.
                            DBMail.MakeParm(ref oDsTemp, "DATE_SENT", CEnumerator.DBManager.DataTypes.DateTime, oCTools.GetDate(CEnumerator.TimeAccuracy.Date, false), CEnumerator.DBManager.DBOperators.Equals);
                            DBMail.MakeParm(ref oDsTemp, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, iObjectType.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                            // Priority, operation and sub-operation come from the first member
                            // row. A value that does not parse is stored as 0, not -1, because
                            // TryParse sets its output to 0 on failure.
                            int.TryParse(oDs.Tables[0].Rows[0]["PRIORITY"].ToString(), out iPriority);
                            DBMail.MakeParm(ref oDsTemp, "PRIORITY", CEnumerator.DBManager.DataTypes.Integer, iPriority.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // HAS_ATTACHMENT can be fixed at 0 because this branch is reached only
                            // when no member row has an attachment.
                            DBMail.MakeParm(ref oDsTemp, "HAS_ATTACHMENT", CEnumerator.DBManager.DataTypes.Integer,
                                "0", CEnumerator.DBManager.DBOperators.Equals);
                            DBMail.MakeParm(ref oDsTemp, "POP_STATUS", CEnumerator.DBManager.DataTypes.Integer,
                                "0", CEnumerator.DBManager.DBOperators.Equals);
                            int.TryParse(oDs.Tables[0].Rows[0]["OPERATION_ID"].ToString(), out iOperationId);
                            DBMail.MakeParm(ref oDsTemp, "OPERATION_ID", CEnumerator.DBManager.DataTypes.Integer, iOperationId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            int.TryParse(oDs.Tables[0].Rows[0]["SUB_OPERATION_ID"].ToString(), out iSubOperationId);
                            DBMail.MakeParm(ref oDsTemp, "SUB_OPERATION_ID", CEnumerator.DBManager.DataTypes.Integer, iSubOperationId.ToString(), CEnumerator.DBManager.DBOperators.Equals);


                            // The statement list runs in this order in one ExecuteSQL call: the
                            // statement built from the MAIL_BOX parameter set, then the mail box
                            // update keyed by the batch ID and the first member's MAIL_ID, then
                            // the trail update for the batch.
                            oStatements.Add(DBMail.GetSQL("MAIL_BOX", oDsTemp));
                            oDsTemp = null;

                            oStatementParams = new List<string>();
                            oStatementParams.Add(iBatchMailId.ToString());
                            oStatementParams.Add(oDs.Tables[0].Rows[0]["MAIL_ID"].ToString());
                            oStatements.Add(DBMail.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.ExternalMailSql.UPDATE_MAIL_BOX, oStatementParams));

                            oStatementParams = new List<string>();
                            oStatementParams.Add(iBatchMailId.ToString());
                            oStatements.Add(DBMail.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.ExternalMailSql.UPDATE_MAIL_BOX_TRAIL, oStatementParams));
                            if (oDBManager.ExecuteSQL(oStatements) != CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(ErrMsg.GetMessage(CEnumerator.Modules.DBManager, (int)CEnumerator.Messages1.DB_UPDATE_ERROR), "", -1, -1, "", 1, null, MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                                // On a database failure the method returns before the outbox
                                // request is registered and before ProcessExternalMail is called.
                                return CEnumerator.ReturnCode.Failure;
                            }
                            // The outbox request for the batch ID is registered once the
                            // statement list has been executed.
                            oCtl.ScheduledProcessRequest(iBatchMailId, (CEnumerator.Objects)((int)CEnumerator.Objects.ExternalMail)
                                , (int)CEnumerator.Modules.WorkFlow, (int)CEnumerator.ProcessTypes.Outbox);

                        }
                        else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT"].ToString().Trim().Length > 0)
                        {
                            // For an already stored batch, a first-row operation of
                            // ReprocessRejectMsg leaves subject and message untouched and goes
                            // straight to ProcessExternalMail. A blank input subject also skips
                            // this update.
                            int.TryParse(oDs.Tables[0].Rows[0]["OPERATION_ID"].ToString(), out iOperationId);
                            if (iOperationId != (int)CEnumerator.MailOperationTypes.ReprocessRejectMsg)
                            {
                                oDsTemp = new DataSet();
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT"].ToString().Trim().Length > 0)
                                {
                                    sSubject = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT"].ToString();
                                    if (!sSubject.StartsWith(sMailSubJectPrefix))
                                    {
                                        sSubject = sMailSubJectPrefix + sSubject;
                                    }

                                    DBMail.MakeParm(ref oDsTemp, "SUBJECT", CEnumerator.DBManager.DataTypes.Text, sSubject, CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString().Trim().Length > 0)
                                {
                                    // The caller's message goes through the same placeholder,
                                    // encrypted-ID and identifier-footer steps as a new
                                    // consolidated mail.
                                    sMessage = oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString();
                                    int.TryParse(oDs.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                                    if (iObjectType == 0 && sMessage.Length > 0)
                                    {
                                        for (int iCount = 0; iCount < oDs.Tables[0].Rows.Count; iCount++)
                                        {
                                            oSendMailApproveButtonUrl = string.Empty;
                                            int.TryParse(oDs.Tables[0].Rows[iCount]["OBJECT_ID"].ToString(), out iObjectId);
                                            int.TryParse(oDs.Tables[0].Rows[iCount]["OBJECT_TYPE"].ToString(), out iObjectType);
                                            int.TryParse(oDs.Tables[0].Rows[iCount]["OBJECT_SUB_ID"].ToString(), out iObjectSubType);

                                            GetMailSendApproveRejectButton(iObjectId, iObjectType, iObjectSubType, ref oSendMailApproveButtonUrl);
                                            sMessage = sMessage.Replace("<doc" + iObjectId + "></doc" + iObjectId + ">", oSendMailApproveButtonUrl);
                                        }
                                        oCUtil.GetAtomURL(oCTools.GetNativeServerID(), ref sReplacePath, ref sDocUrl);
                                        if (sDocUrl.Length > 0)
                                        {
                                            oDsTemp = new DataSet();
                                            ManageMailSendApproveRejectAllButton(ref sMessage, sDocUrl);
                                            sSignInLink = oCypt.EncryptString(iBatchMailId.ToString());
                                            if (iBatchMailId > 0 && sMessage.Length > 0)
                                            {
                                                sMessage = sMessage.Replace("<BatchMailId>", HttpUtility.UrlEncode(sSignInLink));
                                            }
                                        }
                                    }
                                    sSignInLink = oCypt.EncryptString(iBatchMailId.ToString());
                                    if (iBatchMailId > 0 && sMessage.Length > 0)
                                    {
                                        sMessage = sMessage.Replace("<BatchMailId>", HttpUtility.UrlEncode(sSignInLink));
                                    }

                                    oMatch = Regex.Match(sMessage, "</BODY>",
                                        RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
                                    if (sMessage.Length > 0 && oMatch.Success)
                                    {
                                        sMessage = sMessage.Substring(0, oMatch.Index) +
                                            "<p style='color: #D3D3D3;font-size: 9px;text-align:right;'>Mail Identifier: "
                                            + iBatchMailId.ToString() + "</p>" + sMessage.Substring(oMatch.Index);
                                    }
                                    else
                                    {
                                        sMessage = sMessage +
                                            "<p style='color: #D3D3D3;font-size: 9px;text-align:right;'>Mail Identifier: "
                                            + iBatchMailId.ToString() + "</p>";
                                    }

                                    // The MESSAGE column receives the content
                                    // GetMessageContentFromHtml extracts from the HTML. The full
                                    // HTML is written separately by WriteMailMessage, which
                                    // returns its file ID in iIndx.
                                    GetMessageContentFromHtml(ref sDescription, sMessage, false);
                                    DBMail.MakeParm(ref oDsTemp, "MESSAGE", CEnumerator.DBManager.DataTypes.Text, sDescription, CEnumerator.DBManager.DBOperators.Equals);

                                    iIndx = -1;
                                    // iIndx starts at -1 and must come back filled. A failed write
                                    // returns Failure before any update statement runs.
                                    if (WriteMailMessage(sMessage, iBatchMailId, ref iIndx, 0) !=
                                        CEnumerator.ReturnCode.Success)
                                    {
                                        return iRetVal;
                                    }
                                    DBMail.MakeParm(ref oDsTemp, "MESSAGE_FILE_ID", CEnumerator.DBManager.DataTypes.Integer, iIndx.ToString(),
                                        CEnumerator.DBManager.DBOperators.Equals);
                                }

                                // The update runs only when parameters were collected, which in
                                // this branch always includes at least the prefixed subject.
                                if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                                {
                                    oStatementParams = new List<string>();
                                    // The SET clause built from the collected parameters and the
                                    // batch ID form one parameter list, and both statements below
                                    // receive that same list.
                                    oStatementParams.Add(DBMail.GetSetStatement(moBaton.clientTimeZone, oDsTemp));
                                    oStatementParams.Add(iBatchMailId.ToString());
                                    oStatements = new List<string>();
                                    oStatements.Add(DBMail.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.MailSql.UPDATE_SUBJECT_MESSAGE_IN_BATCH_MAIL, oStatementParams));
                                    oStatements.Add(DBMail.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.MailSql.TRUNCATE_MAIL_WORK_DIRECTORY, oStatementParams));

                                    if (oDBManager.ExecuteSQL(oStatements) != CEnumerator.ReturnCode.Success)
                                    {
                                        moBaton.Messages.Add(ErrMsg.GetMessage(CEnumerator.Modules.DBManager, (int)CEnumerator.Messages1.DB_UPDATE_ERROR), "", -1, -1, "", 1, null, MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                                        return CEnumerator.ReturnCode.Failure;
                                    }
                                }
                            }
                        }

                        // An ACCESS_KEY_TYPE that does not parse becomes 0, not -1, because
                        // TryParse sets its output to 0 on failure.
                        int iMsgAccessKeyType = -1;
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACCESS_KEY_TYPE"].ToString(), out iMsgAccessKeyType);
                       
                       // Reached for both new and already stored consolidated batches. The whole
                       // batch is processed once under the batch ID with the caller's access key.
                       ProcessExternalMail(iBatchMailId, "", "", bFailureMailRequired, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACCESS_KEY"].ToString(), iMsgAccessKeyType);
                    }
                    else  // Attachment Exist
                    {
                        // Split path, used when some member has an attachment, recipients differ,
                        // or a stored batch's match flag is not 1. BATCH_MAIL_ID is set with an
                        // empty value on the batch's mails.
                        oDsTemp = new DataSet();
                        DBMail.MakeParm(ref oDsTemp, "BATCH_MAIL_ID", CEnumerator.DBManager.DataTypes.Integer, string.Empty, CEnumerator.DBManager.DBOperators.Equals);

                        oStatements = new List<string>();
                        oStatementParams = new List<string>();
                        oStatementParams.Add(DBMail.GetSetStatement(moBaton.clientTimeZone, oDsTemp));
                        oStatementParams.Add(iBatchMailId.ToString());
                        oStatements.Add(DBMail.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.MailSql.UPDATE_BATCH_MAIL_OBJECT, oStatementParams));

                        // For a batch that was already stored, its mail box and trail entries are
                        // deleted. Every member is then marked TOAPPROVE for external mail
                        // approval.
                        if (oDs.Tables[0].Rows[0]["BATCH_EXIST"] != DBNull.Value)
                        {
                            oStatementParams = new List<string>();
                            oStatementParams.Add(iBatchMailId.ToString());
                            oStatements.Add(DBMail.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.ExternalMailSql.DELETE_MAIL_BOX, oStatementParams));
                            oStatements.Add(DBMail.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.ExternalMailSql.DELETE_MAIL_BOX_TRAIL, oStatementParams));

                            oDsTemp = new DataSet();
                            // One parameter set is reused for every member. Only the MAIL_ID in
                            // each update differs.
                            DBMail.MakeParm(ref oDsTemp, "EXT_MAIL_PENDING", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.ExternalMailApproval.TOAPPROVE).ToString(), CEnumerator.DBManager.DBOperators.Equals);

                            for (int iCount = 0; iCount < oDs.Tables[0].Rows.Count; iCount++)
                            {
                                oStatementParams = new List<string>();
                                oStatementParams.Add(DBMail.GetSetStatement(moBaton.clientTimeZone, oDsTemp));
                                oStatementParams.Add(oDs.Tables[0].Rows[iCount]["MAIL_ID"].ToString());
                                oStatements.Add(DBMail.GetSQL(CEnumerator.Modules.Mail, (int)CEnumerator.MailSql.UPDATE_MAIL_BOX, oStatementParams));
                            }
                        }

                        // All detach, delete and mark statements go in one ExecuteSQL call. On
                        // failure the method returns Failure before any member is processed.
                        if (oDBManager.ExecuteSQL(oStatements) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(ErrMsg.GetMessage(CEnumerator.Modules.DBManager, (int)CEnumerator.Messages1.DB_UPDATE_ERROR), "", -1, -1, "", 1, null, MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                            return CEnumerator.ReturnCode.Failure;
                        }

                        
                        int iMsgAccessKeyType = -1;
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACCESS_KEY_TYPE"].ToString(), out iMsgAccessKeyType);
                        // Example: a batch of three mails where one has an attachment leads to
                        // three ProcessExternalMail calls, one per member MAIL_ID. A non-numeric
                        // MAIL_ID makes Convert.ToInt32 throw after earlier members were already
                        // handed over.
                        for (int iCount = 0; iCount < oDs.Tables[0].Rows.Count; iCount++)
                        {
                            ProcessExternalMail(Convert.ToInt32(oDs.Tables[0].Rows[iCount]["MAIL_ID"].ToString()), "", "", bFailureMailRequired, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACCESS_KEY"].ToString(), iMsgAccessKeyType);
                        }
                    }
                }
                iRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Only the exception text is recorded, so the result stays Failure. Statements
                // already executed before the exception are not undone here.
                moBaton.Messages.Add(ex.Message);

            }
            finally
            {
                // Runs on every exit, including the early returns, so the diagnostics end trigger
                // is always written.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                oDsTemp = null;
                oDiagnostics = null;
                oDBManager = null;
                sProcessId = string.Empty;
                oStatementParams = null;
                oBatchMail = null;
                oReqUserics = null;
                oDs = null;
                oStatements = null;
                oCTools = null;
                oMatch = null;
                oCUtil = null;
            }
            return iRetVal;
        }
        #endregion

        #region ValidateEmailID
        /// <summary>
        /// <para>(S)</para>
        /// Validates the given Emai Id
        /// </summary>
        /// <param name="sEmailId">Email Id to validate.</param>
        /// <returns>Returns 1, if validation is success else returns 0</returns>
        public int ValidateEmailID(string sEmailId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            int iReturn = 1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisWrite);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                oDiagnostics = null;
            }
            return iReturn;
        }
        #endregion

        #region CreateTableConsolidatedMail
        /// <summary>
        /// <para>(S)</para>
        /// Creates a new table for Mail Details structure
        /// </summary>
        /// <returns>Returns new DataTable</returns>
        public DataTable CreateTableConsolidatedMail()
        {

            // Builds an empty table that describes consolidated mail details: process, object,
            // operation and recipients columns keyed on process and object. It has no catch, so an
            // exception from the column helper reaches the caller after the finally block records
            // the diagnostics end.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataTable oDTab = new DataTable();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisWrite);

                CTools oTools = new CTools(ref moBaton);
                oDTab.TableName = Tables.CONSOLIDATED_MAIL_DTLS;
                // The process and object columns are added with false as the fourth argument. The
                // four other columns use true.
                oTools.AddInputDataColumn(ref oDTab, Columns.PROCESS_ID, CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDTab, Columns.OBJECT_ID, CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDTab, Columns.OBJECT_TYPE, CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDTab, Columns.OPERATION_ID, CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDTab, Columns.OPERATION_TYPE, CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDTab, Columns.RECIPIENTS, CEnumerator.DBManager.DataTypes.Text, true, false);
                // Composite key on PROCESS_ID and OBJECT_ID. Rows (5, 9) and (5, 10) can coexist,
                // but adding (5, 9) a second time throws a ConstraintException, and setting the
                // key makes both columns reject DBNull.
                oDTab.PrimaryKey = new DataColumn[] { oDTab.Columns[Columns.PROCESS_ID], oDTab.Columns[Columns.OBJECT_ID] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                oDiagnostics = null;
            }
            return oDTab;
        }
        #endregion
    }
}
