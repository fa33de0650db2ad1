/*
 * Removes, closes, reopens and updates files of live comment sessions by turning a
 * LiveCommentSessions contract into batches of SQL text from CSQLManager and running them through
 * CDBManager. Each method follows the same sequence: log a diagnostics entry point, reject a null
 * contract with message 2, run its own Validate check, build a statement list keyed by the parsed
 * SESSION_ID, execute it, and for the three public methods record the action with LogOperation on
 * a new CDocument. Errors are reported by adding messages to the shared moBaton and returning a
 * ReturnCode instead of throwing. ReviseLiveCommentSession also emails the distinct session
 * members on a background task once its update succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Mail;
using System.Threading.Tasks;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region WrenchIdocDocument Methods
        /// <summary>
        /// Deletes a session's files, members, resources and activities in one ExecuteSQL batch,
        /// then logs the removal with the session title read from LIVE_COMMENT_SESSION.
        /// </summary>
        public CEnumerator.ReturnCode RemoveLiveCommentSession(Wrench_DataContract.Document.LiveCommentSessions oLiveCommentSessions)
        {
            // Starts as Failure so every path that does not reach the success branch, including
            // early returns and caught exceptions, reports Failure.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CDocument oDoc = null;
            List<string> sSQLList = null;
            List<string> lstSubString = null;
            List<string> lstMsgParams;
            int liveCommentSessionID = -1;
            string strSessionTitle = string.Empty;
            DataSet dsParms = new DataSet();

            try
            {
                #region Start Diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                #endregion

                #region Object Creation
                oDBMgr = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                #endregion

                if (oLiveCommentSessions == null)
                {
                    // Message 2 with no parameters reports the missing contract; returning here
                    // skips all SQL, but the finally block still records the diagnostics exit
                    // point.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return eReturnCode;
                }

                if (ValidateRemoveLiveCommentSession(oLiveCommentSessions) == CEnumerator.ReturnCode.Failure)
                    return eReturnCode;

                oDoc = new CDocument(ref moBaton);
                sSQLList = new List<string>();

                // SESSION_ID is parsed through its text form, e.g. 42 becomes "42" and then 42; if
                // the text is not an integer, TryParse sets liveCommentSessionID to 0 and the
                // statements below target session 0.
                int.TryParse(oLiveCommentSessions.LiveCommentSession.SESSION_ID.ToString(), out liveCommentSessionID);
                lstSubString = new List<string>();
                lstSubString.Add(liveCommentSessionID.ToString());
                // All four deletes share the same one-entry substitution list holding the session
                // ID; they are added in the order files, members, resources, activities, which is
                // the order of the batch handed to ExecuteSQL.
                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLProc.DeleteLiveCommentSessionfiles, lstSubString));
                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLProc.DeleteLiveCommentSessionMembers, lstSubString));
                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLProc.DeleteLiveCommentSessionResources, lstSubString));
                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLProc.DeleteLiveCommentSessionActivities, lstSubString));

                #region prepare SessionTitle
                // The title is read before the batch runs and is used only in the log text; if the
                // lookup leaves strSessionTitle empty, the entry reads "session() has been
                // removed.".
                dsParms = new DataSet();
                CSQLManager.MakeParm(ref dsParms, "SESSION_ID", CEnumerator.DBManager.DataTypes.Integer, liveCommentSessionID.ToString(), CEnumerator.DBManager.DBOperators.Equivalent);
                oDBMgr.GetFieldValue<string>("LIVE_COMMENT_SESSION", "SESSION_NAME", ref strSessionTitle, dsParms);

                #endregion

                // LogOperation runs only after ExecuteSQL reports Success, so no removal is logged
                // for a batch that failed.
                if (sSQLList.Count > 0 && oDBMgr.ExecuteSQL(sSQLList) == CEnumerator.ReturnCode.Success)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                    oDoc.LogOperation(CEnumerator.Document.Operations.LiveSessionDeleted, liveCommentSessionID, "session(" + strSessionTitle + ") has been removed.");
                }
            }
            catch (Exception exp)
            {
                // An exception becomes message 1 carrying its text; if it is thrown by
                // LogOperation after eReturnCode was set, the method still returns Success
                // alongside the error message.
                lstMsgParams = new List<string>();
                lstMsgParams.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, lstMsgParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // The finally block runs on early returns as well, so each EntryPoint diagnosis is
                // paired with an ExitPoint.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                oDiagnostics = null;
                oDBMgr = null;
                sSQLList = null;
                lstMsgParams = null;
                oDoc = null;
                dsParms = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Marks a session as closed with one Modify_LiveCommentSession update that also stamps the
        /// current user and time as last editor, then logs the closure.
        /// </summary>
        public CEnumerator.ReturnCode CloseLiveCommentSession(Wrench_DataContract.Document.LiveCommentSessions oLiveCommentSessions)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CTools oTools = null;
            CDocument oDoc = null;
            DataSet dsParms = null;
            List<string> sSQLList = null;
            List<string> lstMsgParams;
            List<string> lstSubString;
            int liveCommentSessionID = -1;
            string strSetStatement = string.Empty;

            try
            {
                #region Start Diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                #endregion

                #region Object Creation
                oDBMgr = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                #endregion

                if (oLiveCommentSessions == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return eReturnCode;
                }

                if (ValidateCloseLiveCommentSession(oLiveCommentSessions) == CEnumerator.ReturnCode.Failure)
                    return eReturnCode;

                oDoc = new CDocument(ref moBaton);
                sSQLList = new List<string>();

                int.TryParse(oLiveCommentSessions.LiveCommentSession.SESSION_ID.ToString(), out liveCommentSessionID);
                dsParms = new DataSet();
                // Each MakeParm call adds one column/value row to dsParms; together the three rows
                // become the SET clause of the update, with the status taken from the Closed state
                // value.
                CSQLManager.MakeParm(ref dsParms, "SESSION_STATUS", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Document.LiveCommentSessionStates.Closed).ToString(), CEnumerator.DBManager.DBOperators.Equivalent);//Session state - closed
                CSQLManager.MakeParm(ref dsParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equivalent);
                // The edit time comes from CTools at second accuracy and is passed as text,
                // leaving conversion to the set-statement builder.
                CSQLManager.MakeParm(ref dsParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Second).ToString(), CEnumerator.DBManager.DBOperators.Equivalent);

                // The update is queued only when dsParms holds at least one parameter row;
                // otherwise sSQLList stays empty, nothing runs, and the method returns Failure.
                if (dsParms != null && dsParms.Tables.Count > 0 && dsParms.Tables[0].Rows.Count > 0)
                {
                    // The client time zone is passed along with the parameters, which matters for
                    // the Date-typed LAST_EDITED_ON value.
                    strSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParms);
                    lstSubString = new List<string>();
                    // The substitution list holds the SET clause first and the session ID second,
                    // the same layout ReviseLiveCommentSession uses with this template.
                    lstSubString.Add(strSetStatement);
                    lstSubString.Add(liveCommentSessionID.ToString());
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLProc.Modify_LiveCommentSession, lstSubString));
                }
                if (sSQLList.Count > 0 && oDBMgr.ExecuteSQL(sSQLList) == CEnumerator.ReturnCode.Success)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                    // Logged only after the update succeeds; the message text carries no title,
                    // unlike the removal entry.
                    oDoc.LogOperation(CEnumerator.Document.Operations.LiveSessionClosed, liveCommentSessionID, "has been closed.");
                }
            }
            catch (Exception exp)
            {
                lstMsgParams = new List<string>();
                lstMsgParams.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, lstMsgParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                oDiagnostics = null;
                oDBMgr = null;
                sSQLList = null;
                oTools = null;
                lstMsgParams = null;
                dsParms = null;
                oDoc = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Reopens a session by setting it to Opened with the contract's new expiry date, logs the
        /// revision, then queues a notification email to each distinct member of the session.
        /// </summary>
        public CEnumerator.ReturnCode ReviseLiveCommentSession(Wrench_DataContract.Document.LiveCommentSessions oLiveCommentSessions)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CTools oTools = null;
            CDocument oDoc = null;
            DataSet dsParms = null;
            List<string> sSQLList = null;
            List<string> lstMsgParams;
            List<string> lstSubString;
            int liveCommentSessionID = -1;
            string strSetStatement = string.Empty;
            // Starts empty so the mail loop is skipped when the member and file lookup finds
            // nothing.
            var distinctMemberID = new List<int>();
            var distinctRelatedIdocId = new List<int>();
            DataSet dsLiveCommentSessionDetails = new DataSet();
            MailRequest mailRequest = null;
            MailList mailList;
            CMail oMailThread;
            DataSet oDsMailDetails = null;
            // Numbers the per-member mail entries from 1 upward, one value per recipient.
            int iProcessID = 1;
            try
            {
                #region Start Diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                #endregion

                #region Object Creation
                oDBMgr = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                #endregion

                if (oLiveCommentSessions == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return eReturnCode;
                }

                if (ValidateReviseLiveCommentSession(oLiveCommentSessions) == CEnumerator.ReturnCode.Failure)
                    return eReturnCode;

                oDoc = new CDocument(ref moBaton);
                sSQLList = new List<string>();

                int.TryParse(oLiveCommentSessions.LiveCommentSession.SESSION_ID.ToString(), out liveCommentSessionID);
                dsParms = new DataSet();
                CSQLManager.MakeParm(ref dsParms, "SESSION_STATUS", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Document.LiveCommentSessionStates.Opened).ToString(), CEnumerator.DBManager.DBOperators.Equivalent);//Session state - Open
                // The new expiry date comes straight from the contract as text; it is converted
                // together with the other parameters in GetSetStatement.
                CSQLManager.MakeParm(ref dsParms, "EXPIRY_DATE", CEnumerator.DBManager.DataTypes.Date, oLiveCommentSessions.LiveCommentSession.EXPIRY_DATE.ToString(), CEnumerator.DBManager.DBOperators.Equivalent);
                CSQLManager.MakeParm(ref dsParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equivalent);
                CSQLManager.MakeParm(ref dsParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Second).ToString(), CEnumerator.DBManager.DBOperators.Equivalent);

                if (dsParms != null && dsParms.Tables.Count > 0 && dsParms.Tables[0].Rows.Count > 0)
                {
                    strSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParms);
                    lstSubString = new List<string>();
                    lstSubString.Add(strSetStatement);
                    lstSubString.Add(liveCommentSessionID.ToString());
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLProc.Modify_LiveCommentSession, lstSubString));
                }
                if (sSQLList.Count > 0 && oDBMgr.ExecuteSQL(sSQLList) == CEnumerator.ReturnCode.Success)
                {
                    // Success is set before the notification steps, so an exception in the lookup
                    // or mail framing below adds message 1 to moBaton but the method still returns
                    // Success.
                    eReturnCode = CEnumerator.ReturnCode.Success;
                    oDoc.LogOperation(CEnumerator.Document.Operations.LiveSessionRevised, liveCommentSessionID, "has been revised.");


                    dsLiveCommentSessionDetails = new DataSet();
                    lstSubString = new List<string>();
                    lstSubString.Add(liveCommentSessionID.ToString());
                    sSQLList = new List<string>();
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLProc.Select_LiveCommentSessionMembers, lstSubString));
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLProc.Select_LiveCommentSessionFiles, lstSubString));
                    // Both selects go into one GetData call; the code expects table 0 to hold
                    // members (USER_ID) and table 1 to hold files (FILE_ID, RELATED_IDOC_ID).
                    dsLiveCommentSessionDetails = oDBMgr.GetData(sSQLList, false);
                    // Both tables must have rows, so a session with members but no files sends no
                    // mail, and the ID lists stay empty.
                    if (dsLiveCommentSessionDetails != null && dsLiveCommentSessionDetails.Tables.Count > 1 && dsLiveCommentSessionDetails.Tables[0].Rows.Count > 0
                        && dsLiveCommentSessionDetails.Tables[1].Rows.Count > 0)
                    {
                        // Duplicate member rows collapse, e.g. USER_ID values 5, 5, 9 give [5, 9]
                        // and therefore two emails.
                        distinctMemberID = dsLiveCommentSessionDetails.Tables[0].AsEnumerable().Select(x => x.Field<int>("USER_ID")).Distinct().ToList();
                        var distinctFileID = dsLiveCommentSessionDetails.Tables[1].AsEnumerable().Select(x => x.Field<int>("FILE_ID")).Distinct().ToList();
                        // Distinct related document IDs from the file rows become the
                        // SUB_OBJECT_ID of every mail header below.
                        distinctRelatedIdocId = dsLiveCommentSessionDetails.Tables[1].AsEnumerable().Select(x => x.Field<int>("RELATED_IDOC_ID")).Distinct().ToList();

                    }
                    // The details are no longer needed once the ID lists are extracted.
                    dsLiveCommentSessionDetails = new DataSet();


                    #region sending mail on session revise
                    mailRequest = new MailRequest();
                    mailRequest.mailList = new List<MailList>();
                    if (distinctMemberID != null && distinctMemberID.Count() > 0)
                    {
                        // One MailList per distinct member: with members [5, 9], user 5 gets
                        // PROCESS_ID 1 and user 9 gets PROCESS_ID 2.
                        for (int i = 0; i < distinctMemberID.Count(); i++)
                        {
                            
                            mailList = new MailList();
                            mailList.PROCESS_ID = iProcessID;
                            // Each header names the session as its object and uses the
                            // live-session notification operation with the Revised sub-operation;
                            // all headers share the same distinctRelatedIdocId list instance.
                            mailList.mailHeader = new MailHeader
                            {
                                OBJECT_ID = new List<int>() { liveCommentSessionID },
                                OPERATION_ID = (int)CEnumerator.Mail.TemplateOperations.LiveSessionNotification,
                                SUB_OPERATION_ID = (int)CEnumerator.Mail.TemplateOperations.Revised,
                                EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMailType.ViewProfile,
                                CONTENT_TYPE = (int)CEnumerator.Mail.CommentType.NormalMessage,
                                SUB_OBJECT_ID = distinctRelatedIdocId
                            };

                            mailList.mailInternalUsers = new List<MailInternalUser>();
                            // Each MailList has exactly one internal recipient, addressed as To.
                            mailList.mailInternalUsers.Add(new MailInternalUser { USER_ID = distinctMemberID[i], MAIL_MODE = (int)CEnumerator.Mail.MailMode.To });
                            mailRequest.mailList.Add(mailList);
                            iProcessID++;
                        }
                    }
                    if (mailRequest != null && mailRequest.mailList != null && mailRequest.mailList.Count > 0)
                    {
                        CMail oMail = new CMail(ref moBaton);
                        oDsMailDetails = new DataSet();
                        // FrameMailStructure fills oDsMailDetails through the ref parameter;
                        // sending starts only when its first table has rows.
                        oMail.FrameMailStructure(mailRequest, ref oDsMailDetails);
                        if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                        {
                            CUtility oUtility = new CUtility(ref moBaton);
                            // The background sender is built on the baton returned by CopyBaton
                            // rather than on moBaton, so it does not share moBaton with the caller
                            // after this method returns.
                            CBaton oBaton = oUtility.CopyBaton(moBaton);
                            oMailThread = new CMail(ref oBaton);

                            // The task is not awaited: the method returns without waiting for the
                            // send, and exceptions thrown inside the task are not caught by the
                            // catch block below.
                            Task.Factory.StartNew(() =>
                            {
                                oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.ProcessSendEmail, ref oDsMailDetails);
                            });

                        }

                    }
                    #endregion

                }
            }
            catch (Exception exp)
            {
                lstMsgParams = new List<string>();
                lstMsgParams.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, lstMsgParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                oDiagnostics = null;
                oDBMgr = null;
                sSQLList = null;
                oTools = null;
                lstMsgParams = null;
                dsParms = null;
                oDoc = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Turns the contract's file list into statements: files flagged Add yield two delete
        /// statements each, files flagged None yield one statement built from their column values
        /// for LIVE_COMMENT_SESSION_FILES, and files with any other operation are ignored.
        /// </summary>
        private CEnumerator.ReturnCode ManageLiveCommentSessionFiles(Wrench_DataContract.Document.LiveCommentSessions oLiveCommentSessions)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            DataSet dsParms = null;
            List<string> sSQLList = null;
            List<string> lstMsgParams;
            List<string> lstSubString;
            int liveCommentSessionID = -1;
            // Reused for two different filters below, first the Add files and then the None files.
            var LstAddedFiles = new List<Wrench_DataContract.Document.LiveCommentSessionFiles>();

            try
            {
                #region Start Diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                #endregion

                #region Object Creation
                oDBMgr = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                #endregion

                if (oLiveCommentSessions == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return eReturnCode;
                }

                if (ValidateManageLiveCommentSessionFiles(oLiveCommentSessions) == CEnumerator.ReturnCode.Failure)
                    return eReturnCode;

                CDocument oDoc = new CDocument(ref moBaton);
                sSQLList = new List<string>();

                int.TryParse(oLiveCommentSessions.LiveCommentSession.SESSION_ID.ToString(), out liveCommentSessionID);
                // A null or empty file list queues no statements and leads to the None result
                // further down.
                if (oLiveCommentSessions.LiveCommentSessionFiles != null && oLiveCommentSessions.LiveCommentSessionFiles.Count > 0)
                {
                    // For each Add file both deletes share a two-entry substitution list (session
                    // ID, file ID); e.g. two Add files for session 7 queue four statements, files
                    // before user details for each file.
                    LstAddedFiles = oLiveCommentSessions.LiveCommentSessionFiles.Where(x => x.OPERATION_ID == (int)CEnumerator.Document.SessionFileOperations.Add).ToList();
                    for (int i = 0; i < LstAddedFiles.Count(); i++)
                    {
                        lstSubString = new List<string>();
                        lstSubString.Add(liveCommentSessionID.ToString());
                        lstSubString.Add(LstAddedFiles[i].FILE_ID.ToString());
                        sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLProc.DeleteExistingLiveCommentSessionFile, lstSubString));
                        sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLProc.DeleteUnNotifiedLiveUserDetailsFile, lstSubString));

                    }
                    // None files are added to the same batch after all deletes, so one ExecuteSQL
                    // call runs the deletes and the table statements in that order.
                    LstAddedFiles = oLiveCommentSessions.LiveCommentSessionFiles.Where(x => x.OPERATION_ID == (int)CEnumerator.Document.SessionFileOperations.None).ToList();
                    for (int i = 0; i < LstAddedFiles.Count(); i++)
                    {
                        // A fresh parameter set per file keeps one file's values out of the next
                        // file's statement.
                        dsParms = new DataSet();
                        CSQLManager.MakeParm(ref dsParms, "SESSION_ID", CEnumerator.DBManager.DataTypes.Integer, liveCommentSessionID.ToString(), CEnumerator.DBManager.DBOperators.Equivalent);
                        CSQLManager.MakeParm(ref dsParms, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, LstAddedFiles[i].FILE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equivalent);
                        // RELATED_IDOC_ID is included only when positive, so a value of 0 or below
                        // leaves that column out of the statement.
                        if (LstAddedFiles[i].RELATED_IDOC_ID > 0)
                        {
                            CSQLManager.MakeParm(ref dsParms, "RELATED_IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, LstAddedFiles[i].RELATED_IDOC_ID.ToString(), CEnumerator.DBManager.DBOperators.Equivalent);
                        }
                        sSQLList.Add(CSQLManager.GetSQL("LIVE_COMMENT_SESSION_FILES", dsParms));
                    }
                }

                // An empty batch returns None rather than Failure, letting callers tell "nothing
                // to do" apart from a failed execution.
                if (sSQLList.Count > 0)
                {
                    if (oDBMgr.ExecuteSQL(sSQLList) == CEnumerator.ReturnCode.Success)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                    eReturnCode = CEnumerator.ReturnCode.None;
            }
            catch (Exception exp)
            {
                lstMsgParams = new List<string>();
                lstMsgParams.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, lstMsgParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // As in the other methods, this runs on early returns and exceptions too, closing
                // the diagnostics opened at entry.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                oDiagnostics = null;
                oDBMgr = null;
                sSQLList = null;
                lstMsgParams = null;
                dsParms = null;
            }
            return eReturnCode;
        }
        #endregion
    }
}
