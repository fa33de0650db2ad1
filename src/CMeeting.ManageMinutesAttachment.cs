/*
 * Handles minute attachments and external-resource access for meetings, using the shared moBaton
 * for database access, messages and the current user id. ManageMinutesAttachment turns each
 * attachment entry into a delete or insert statement, runs them all in one ExecuteSQL call, and
 * then calls ManageMinutesComments. GenerateExternalResourceOTP checks that the address is a
 * registered external actionee, gets an OTP from CUtility and queues an email with that code on a
 * background task. CreateMeetingExternalResourcePassword hands the OTP to CUtility.ValidateOTP,
 * and GetMinutesDetailsForExternalResource reads minutes, attachments and comments in one call.
 * Each method records errors in moBaton.Messages, returns OperationFailure, and logs diagnostic
 * entry and exit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMeeting
    {
        /// <summary>
        /// Manages the attachments of the minutes
        /// </summary>
        public CEnumerator.ReturnCode ManageMinutesAttachment(Wrench_DataContract.Meeting.Minute oMinuteAttachment)
        {
            // Starts as failure, so every early return and the catch report OperationFailure
            // unless the statement batch runs.
            CEnumerator.ReturnCode oCode = CEnumerator.ReturnCode.OperationFailure;
            // The Entry call below is paired with an Exit call in finally, which runs on every
            // return path, including the early ones.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CNumberGenerator oNumberGenerator = new CNumberGenerator(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTool = null;
            List<string> oParams = null;
            DataSet oAtachmentDs = null;
            List<string> oSQLs = null;
            List<string> oDocumentParams = null;
            List<Wrench_DataContract.Meeting.MinuteAttachment> oDeletedAttachments = null;
            List<Wrench_DataContract.Meeting.MinuteAttachment> oAddedAttachments = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBManager = new CDBManager(ref moBaton);
                oTool = new CTools(ref moBaton);
                // A null request is rejected with message 2 of the Meeting module before any other
                // work.
                if (oMinuteAttachment == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 2, null), string.Empty, -1, -1, string.Empty);
                    return oCode;
                }
                // Only an OperationFailure result stops here; any other return value lets
                // processing go on.
                if (ValidateMinutesAttachment(oMinuteAttachment) == CEnumerator.ReturnCode.OperationFailure)
                    return oCode;
                // All statements are gathered here so the deletes (first) and the inserts (after)
                // go to the database in a single ExecuteSQL call.
                oSQLs = new List<string>();
                // With no attachment list, no statements are gathered, the count check below
                // fails, and the method returns OperationFailure without calling
                // ManageMinutesComments.
                if (oMinuteAttachment.MinuteAttachment != null)
                {
                    oDeletedAttachments = new List<Wrench_DataContract.Meeting.MinuteAttachment>();
                    // Entries with OPERATION_ID 26 each produce a delete statement; entries whose
                    // id is neither 26 nor 25 produce no statement at all.
                    oDeletedAttachments = oMinuteAttachment.MinuteAttachment.Where(x => x.OPERATION_ID == 26).ToList();
                    if (oDeletedAttachments != null && oDeletedAttachments.Count > 0)
                    {
                        for (int i = 0; i < oDeletedAttachments.Count; ++i)
                        {
                            // Each delete receives the minutes id, the object id and the object
                            // type, in that order, as parameters of the
                            // DELETE_MINUTES_ATTACHMENT_RELATIONSHIP template.
                            oParams = new List<string>();
                            oParams.Add(oMinuteAttachment.MinuteHeader.MINUTES_ID.ToString());
                            oParams.Add(oDeletedAttachments[i].OBJECT_ID.ToString());
                            oParams.Add(oDeletedAttachments[i].OBJECT_TYPE.ToString());
                            oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.SQLQuery.DELETE_MINUTES_ATTACHMENT_RELATIONSHIP, oParams));
                        }
                    }
                    oAddedAttachments = new List<Wrench_DataContract.Meeting.MinuteAttachment>();
                    // Entries with OPERATION_ID 25 each produce one insert into
                    // MEETING_MINUTES_ATTACHMENTS.
                    oAddedAttachments = oMinuteAttachment.MinuteAttachment.Where(x => x.OPERATION_ID == 25).ToList();
                    if (oAddedAttachments != null && oAddedAttachments.Count > 0)
                    {
                        CDocument oDoc = new CDocument(ref moBaton);
                        for (int i = 0; i < oAddedAttachments.Count; ++i)
                        {
                            // A new DataSet per attachment keeps column values from one attachment
                            // out of the next insert; each MakeParm call adds one column and its
                            // value, from which GetSQL builds the insert.
                            oAtachmentDs = new DataSet();
                            CSQLManager.MakeParm(ref oAtachmentDs, CDBNames.MINUTES_ID, CEnumerator.DBManager.DataTypes.INT, oMinuteAttachment.MinuteHeader.MINUTES_ID.ToString(),
                                CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oAtachmentDs, CDBNames.MEETING_ID, CEnumerator.DBManager.DataTypes.INT, oMinuteAttachment.MinuteHeader.MEETING_ID.ToString(),
                                CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oAtachmentDs, CDBNames.OBJECT_ID, CEnumerator.DBManager.DataTypes.STRING, oAddedAttachments[i].OBJECT_ID.ToString(),
                                CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oAtachmentDs, CDBNames.OBJECT_TYPE, CEnumerator.DBManager.DataTypes.STRING, oAddedAttachments[i].OBJECT_TYPE.ToString(),
                                CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oAtachmentDs, CDBNames.ATTACHMENT_TYPE, CEnumerator.DBManager.DataTypes.STRING, oAddedAttachments[i].ATTACHMENT_TYPE.ToString(),
                                CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            // Revision and version numbers are added only for a non-null
                            // ATTACHMENT_TYPE whose object is a DOCUMENT; they are read from the
                            // first row of the document details.
                            if (oAddedAttachments[i].ATTACHMENT_TYPE != null)
                            {
                                if (oAddedAttachments[i].OBJECT_TYPE == (int)CEnumerator.MeetingAssociateType.DOCUMENT)
                                {
                                    DataSet oDataset = new DataSet();
                                    oDocumentParams = new List<string>();
                                    oDocumentParams.Add(oAddedAttachments[i].OBJECT_ID.ToString());
                                    // This lookup runs at once against the database, outside the
                                    // batch; if it returns no row, the insert goes out without
                                    // INT_REV_NO and VERSION_NO.
                                    oDataset = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.SQLQuery.GET_DOCUMENT_DETAILS, oDocumentParams), false);
                                    if (oDataset != null && oDataset.Tables.Count > 0 && oDataset.Tables[0].Rows.Count > 0)
                                    {
                                        CSQLManager.MakeParm(ref oAtachmentDs, CDBNames.INT_REV_NO, CEnumerator.DBManager.DataTypes.STRING, oDataset.Tables[0].Rows[0][CDBNames.INT_REV_NO].ToString(),
                                        CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                        CSQLManager.MakeParm(ref oAtachmentDs, CDBNames.VERSION_NO, CEnumerator.DBManager.DataTypes.STRING, oDataset.Tables[0].Rows[0][CDBNames.VERSION_NO].ToString(),
                                        CEnumerator.DBManager.DBOperators.EQUAL_TO);
                                    }
                                }
                            }
                            // Null and empty descriptions are both left out, so the insert then
                            // has no ATTACHMENT_DESCRIPTION column.
                            if (!string.IsNullOrEmpty(oAddedAttachments[i].ATTACHMENT_DESCRIPTION))
                                CSQLManager.MakeParm(ref oAtachmentDs, CDBNames.ATTACHMENT_DESCRIPTION, CEnumerator.DBManager.DataTypes.STRING, oAddedAttachments[i].ATTACHMENT_DESCRIPTION.ToString(),
                                CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            // CREATED_ON comes from CTools.GetDate at day accuracy, and CREATED_BY
                            // from the baton's current user id.
                            CSQLManager.MakeParm(ref oAtachmentDs, CDBNames.CREATED_ON, CEnumerator.DBManager.DataTypes.DATE, oTool.GetDate(CEnumerator.TimeAccuracy.Day, false, CEnumerator.Utilities.CustomDateFormat.GetDateTime),
                                CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oAtachmentDs, CDBNames.CREATED_BY, CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            oSQLs.Add(CSQLManager.GetSQL(CDBNames.MEETING_MINUTES_ATTACHMENTS, oAtachmentDs));
                        }
                    }
                }
                // The count check comes first, so an empty batch never reaches the database; the
                // result of ManageMinutesComments is not checked, and success depends only on the
                // batch.
                if(oSQLs.Count > 0&& oDBManager.ExecuteSQL(oSQLs) == CEnumerator.ReturnCode.Success)
                {
                    ManageMinutesComments(oMinuteAttachment);
                    oCode = CEnumerator.ReturnCode.Success;
                }
                return oCode;
            }
            catch (Exception oException)
            {
                // The exception text is passed as the single parameter of message 1 of the Meeting
                // module.
                oParams = new List<string>();
                oParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 1, oParams), string.Empty, -1, -1, string.Empty);
                return oCode;
            }
            finally
            {
                // Runs after every return, so exactly one Exit entry is logged for each call.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oSQLs = null;
                oDocumentParams = null;
                oTool = null;
                oParams = null;
                oAtachmentDs = null;
                oDeletedAttachments = null;
                oAddedAttachments = null;
            }
        }
        /// <summary>
        /// Creates OTP for a external resource user
        /// </summary>
        public CEnumerator.ReturnCode GenerateExternalResourceOTP(WrenchOTP oGenerateOTP)
        {
            CEnumerator.ReturnCode oCode = CEnumerator.ReturnCode.OperationFailure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oParams = null;
            CUtility oUtility = null;
            CMail oMailThread;
            Wrench_DataContract.Mail.MailList oMailList = null;
            Wrench_DataContract.Mail.MailRequest oMailRequest = null;
            DataSet oDsMailDetails = null;
            CTools oTool = null;
            DataSet oDs = null;
            CBaton oCopiedBaton = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBManager = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);
                oTool = new CTools(ref moBaton);
                // A null request is reported with the Mail module's missing-input message.
                if (oGenerateOTP == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, (int)CEnumerator.MailMessages.ERR_MISSING_INPUTS, null), string.Empty, -1, -1, string.Empty);
                    return oCode;
                }
                // The count is taken on MEETING_MINUTES_ACTIONEE, filtered only by the address as
                // actionee and by the external-resource actionee type, so a match on any minutes
                // record passes.
                oDs= new DataSet();
                CSQLManager.MakeParm(ref oDs, CDBNames.ACTIONEE, CEnumerator.DBManager.DataTypes.STRING, oGenerateOTP.AUTHENTICATION_ID, CEnumerator.DBManager.DBOperators.EQUAL_TO);
                CSQLManager.MakeParm(ref oDs, CDBNames.ACTIONEE_TYPE, CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.ActioneeType.EXTERNAL_RESOURCE).ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                if (oDBManager.GetRowCount(CDBNames.MEETING_MINUTES_ACTIONEE,CDBNames.MINUTES_ID,oDs)<1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, (int)CEnumerator.MeetingMessages.ERR_INVALID_EXTERNAL_RESOURCE, null), string.Empty, -1, -1, string.Empty);
                    return oCode;
                }
                oGenerateOTP.OBJECT_ID = oGenerateOTP.OBJECT_ID;
                // The object type is set to MEETING on the caller's object before the OTP is
                // generated, whatever value was passed in.
                oGenerateOTP.OBJECT_TYPE = (int)CEnumerator.MeetingAssociateType.MEETING;
                string sOTP = string.Empty;
                // GenerateOTP fills sOTP by reference, and sOTP is later put into the mail; on
                // failure nothing is mailed.
                if (oUtility.GenerateOTP(oGenerateOTP, ref sOTP) == CEnumerator.ReturnCode.OperationFailure)
                    return oCode;
                CMail oMail = new CMail(ref moBaton);
                oUtility = new CUtility(ref moBaton);
                oDsMailDetails = new DataSet();
                oMailList = new Wrench_DataContract.Mail.MailList();
                oMailRequest = new Wrench_DataContract.Mail.MailRequest();
                oMailRequest.mailList = new List<Wrench_DataContract.Mail.MailList>();

                // One MailList is built whose header names the meeting template for
                // external-resource authentication, skips the login check, and carries the OTP
                // under the "OTP" key of ADDITIONAL_INFORMATION as a one-element list.
                oMailList.PROCESS_ID = 1;
                Dictionary<string, List<string>> oAdditionalInfo = new Dictionary<string, List<string>>();
                oAdditionalInfo.Add("OTP", new List<string>() { sOTP });
                oMailList.mailHeader = new Wrench_DataContract.Mail.MailHeader()
                {
                    OBJECT_ID = new List<int>() { oGenerateOTP.OBJECT_ID},
                    OPERATION_ID = (int)CEnumerator.TemplateOperation.MEETING,
                    SUB_OPERATION_ID = (int)CEnumerator.MeetingTemplate.EXTERNAL_RESOURCE_AUTHENTICATION,
                    EXT_MAIL_TYPE = (int)CEnumerator.EXTMailType.EXCLUDE_LOGIN_CHECK,
                    CONTENT_TYPE = (int)CEnumerator.ContentType.BODY,
                    ADDITIONAL_INFORMATION = oAdditionalInfo
                };
                // The only recipient is the AUTHENTICATION_ID address, in TO mode, which is the
                // same value checked as actionee above.
                oMailList.mailExternalUsers = new List<Wrench_DataContract.Mail.MailExternalUser>();
                oMailList.mailExternalUsers.Add(new Wrench_DataContract.Mail.MailExternalUser()
                {
                    EXTERNAL_EMAIL_ID = oGenerateOTP.AUTHENTICATION_ID,
                    MAIL_MODE = (int)CEnumerator.TemplateType.TO
                });
                oMailRequest.mailList.Add(oMailList);
                // FrameMailStructure fills oDsMailDetails by reference; the mail is queued only if
                // the first table of that DataSet has rows.
                oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails);
                if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    // The background task works on a copy of the baton rather than moBaton; it is
                    // not awaited, so its outcome does not change the return code, and an
                    // exception inside it is not caught by the catch below.
                    oCopiedBaton = oUtility.CopyBaton(this.moBaton);
                    oMailThread = new CMail(ref oCopiedBaton);
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.INSERT, ref oDsMailDetails, true, true);
                    });
                }
                // Success is returned once the OTP exists, even when framing gave no rows and no
                // mail was queued.
                oCode = CEnumerator.ReturnCode.Success;
                return oCode;
            }
            catch (Exception oException)
            {
                oParams = new List<string>();
                oParams.Add(oException.Message);
                // Exceptions are reported as the Mail module's ERR_MAIL_GENERATED message with the
                // exception text.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Mail, (int)CEnumerator.MailMessages.ERR_MAIL_GENERATED, oParams), string.Empty, -1, -1, string.Empty);
                return oCode;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oParams = null;
            }
        }
        /// <summary>
        /// Verifies OTP of external resource
        /// </summary>
        public CEnumerator.ReturnCode CreateMeetingExternalResourcePassword(OTPAuthentication oCreatePassword)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> paramsList = null;
            CEnumerator.ReturnCode oCode = CEnumerator.ReturnCode.OperationFailure;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // A null request is reported with message 2 of the Utilities module.
                if (oCreatePassword == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 2, null), string.Empty, -1, -1, string.Empty);
                    return oCode;
                }               
                CUtility oUtility = new CUtility(ref moBaton);
                // UPDATE_STATUS is set to 1 on the caller's object before it is passed to
                // ValidateOTP.
                oCreatePassword.UPDATE_STATUS = 1;
                // Only OperationFailure from ValidateOTP fails the call; any other result returns
                // Success.
                if (oUtility.ValidateOTP(oCreatePassword) == CEnumerator.ReturnCode.OperationFailure)
                    return oCode;
                oCode = CEnumerator.ReturnCode.Success;
                oCode = CEnumerator.ReturnCode.Success;
                return oCode;
            }
            catch (Exception oException)
            {
                paramsList = new List<string>();
                paramsList.Add(oException.Message);
                // Exceptions are reported as message 1 of the Utilities module.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, paramsList), string.Empty, -1, -1, string.Empty);
                oCode = CEnumerator.ReturnCode.OperationFailure;
                return oCode;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                paramsList = null;
            }
        }
        /// <summary>
        /// GEts the minutes details for external resource user
        /// </summary>
        public CEnumerator.ReturnCode GetMinutesDetailsForExternalResource(int iMeetingId, string sLogin_name, ref DataResponse oMinutestDetails)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oCode = CEnumerator.ReturnCode.OperationFailure;
            CDBManager oDBManager = null;
            List<string> oParams = null;
            List<string> paramsList = null;
            Dictionary<string, string> oSqlParamsMapping = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                // Both inputs are required: a meeting id of zero or less, or a null or empty login
                // name, is rejected before any query is run.
                if (iMeetingId <= 0 || string.IsNullOrEmpty(sLogin_name))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, (int)CEnumerator.MeetingMessages.ERR_MISSING_INPUTS, null), string.Empty, -1, -1, string.Empty);
                    return oCode;
                }
                oSqlParamsMapping = new Dictionary<string, string>();
                // The same two-element list, meeting id then login name, fills all three query
                // templates.
                oParams = new List<string>();
                oParams.Add(iMeetingId.ToString());
                oParams.Add(sLogin_name);
                // Each dictionary key names the result set that the SQL beside it produces, so
                // callers look up minutes, attachments and comments by these names.
                oSqlParamsMapping.Add(CDBNames.MINUTES_DETAILS, CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.SQLQuery.GET_MINUTES_DETAILS_EXTERNAL_RESOURCE, oParams));
                oSqlParamsMapping.Add(CDBNames.MINUTES_ATTACHMENTS, CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.SQLQuery.GET_MINUTE_ATTACHMENT_EXTERNAL_RESOURCE, oParams));
                oSqlParamsMapping.Add(CDBNames.MINUTES_COMMENTS, CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.SQLQuery.GET_MINUTE_COMMENTS_EXTERNAL_RESOURCE, oParams));
                oMinutestDetails = new DataResponse();
                // All three queries are run in a single GetData call, and its DataResponse
                // replaces the caller's reference; Success is returned whether or not any rows
                // came back.
                oMinutestDetails = oDBManager.GetData(oSqlParamsMapping, false, null);
                oCode = CEnumerator.ReturnCode.Success;
                return oCode;
            }
            catch (Exception oException)
            {
                // On an exception the message goes to moBaton, and oMinutestDetails keeps whatever
                // value it held when the exception was thrown.
                paramsList = new List<string>();
                paramsList.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, 1, paramsList), string.Empty, -1, -1, string.Empty);
                return oCode;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                paramsList = null;
                oParams = null;
            }
        }
    }
}
