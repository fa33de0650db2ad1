/*
 * Creates and updates live comment sessions for a document. Each method validates the request,
 * builds SQL from named parameter rows and runs it, then queues an internal notification mail on a
 * background task. CreateLiveCommentSession reserves a new session id and inserts the session row
 * inside a transaction. It then passes the request, now carrying that id, to the file, resource
 * and activity helpers before committing; a failure after BEGIN leaves the finally block to roll
 * back. UpdateLiveCommentSession writes only the fields supplied, reads the stored row first to
 * see whether the expiry changed, and mails the session's users only when it did.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

using Wrench_Shared;
namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns SUCCESS only when the insert, every child helper that ran and the commit all
        /// succeed. Otherwise it returns FAILURE, with the reason added to moBaton.Messages by this
        /// method or its callees.
        /// </summary>
        public CEnumerator.ReturnCode CreateLiveCommentSession(Wrench_DataContract.Document.LiveCommentSessions oLiveCommentSessions)
        {
            // Starts as FAILURE so that every early return, and every path that never reaches the
            // insert, reports failure without setting it again.
            CEnumerator.ReturnCode enRetVal = CEnumerator.ReturnCode.FAILURE;
            Wrench_Utilities.CDiagnostics oCDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDB = null;
            Wrench_Utilities.CTools oTools = null;
            CDocument oDocument = null;
            DataSet dsPublishDetails = null;
            List<string> lsSqlBatch = null;
            List<string> lsResult = null;
            int iSessionId = -1;
            // Tracks whether a transaction is open. It becomes SUCCESS only after BEGIN succeeds
            // and is set back to FAILURE just before commit or rollback; the finally block rolls
            // back whenever it is still SUCCESS.
            CEnumerator.ReturnCode enTran = CEnumerator.ReturnCode.FAILURE;
            List<int> liFileType = new List<int>();
            List<int> liResourceType = new List<int>();
            List<int> liActivityType = new List<int>();
            DataSet dsResources = new DataSet();
            List<string> lsSessionPublish = new List<string>();

            Wrench_DataContract.Mail.MailRequest moReq = null;
            Wrench_DataContract.Mail.MailList moList = null;
            DataSet oDsMailDetails = null;
            // Numbers the mail entries built below, one per resource user, starting at 1.
            int iProcessId = 1;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                oTools = new Wrench_Utilities.CTools(ref moBaton);

                // A null request is answered with message 2 of the module before any database work
                // or transaction.
                if (oLiveCommentSessions == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.LIVE_COMMENT_SESSION, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    return enRetVal;
                }

                // Validation reports its own messages, so this method only stops; nothing has been
                // written yet.
                if (ValidateCreateLiveCommentSession(oLiveCommentSessions) == CEnumerator.ReturnCode.FAILURE)
                {
                    return enRetVal;
                }

                oDocument = new CDocument(ref moBaton);
                lsSqlBatch = new List<string>();



                // When no session object is supplied, the batch stays empty and no insert runs.
                // The method then falls through to the rollback branch and returns FAILURE.
                if (oLiveCommentSessions.LiveCommentSession != null)
                {
                    // The id is reserved before the insert so it can be written into the row,
                    // logged, and later handed to the child helpers and mail headers.
                    iSessionId = oDocument.GetNextId(CEnumerator.Document.Identifiers.LIVE_COMMENT_SESSION_ID);

                    dsPublishDetails = new DataSet();
                    // Each MakeParm call appends one named column value to dsPublishDetails;
                    // GetSQL later turns the collected rows into the insert.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsPublishDetails, "SESSION_ID", CEnumerator.DBManager.DataTypes.NUMBER, iSessionId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsPublishDetails, "SESSION_NAME", CEnumerator.DBManager.DataTypes.DOUBLE_VAL, oLiveCommentSessions.LiveCommentSession.SESSION_NAME, CEnumerator.DBManager.DBOperators.EQUALS);
                    // Optional fields are added only when present, so an absent EXPIRY_DATE,
                    // REMINDER_DAYS, VIEWER_TYPE_ID or REMARKS is left out of the insert.
                    if (oLiveCommentSessions.LiveCommentSession.EXPIRY_DATE.HasValue)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsPublishDetails, "EXPIRY_DATE", CEnumerator.DBManager.DataTypes.DATE, oLiveCommentSessions.LiveCommentSession.EXPIRY_DATE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    }
                    if (oLiveCommentSessions.LiveCommentSession.REMINDER_DAYS.HasValue)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsPublishDetails, "REMINDER_DAYS", CEnumerator.DBManager.DataTypes.NUMBER, oLiveCommentSessions.LiveCommentSession.REMINDER_DAYS.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    }
                    if (oLiveCommentSessions.LiveCommentSession.VIEWER_TYPE_ID.HasValue)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsPublishDetails, "VIEWER_TYPE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oLiveCommentSessions.LiveCommentSession.VIEWER_TYPE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    }
                    if (oLiveCommentSessions.LiveCommentSession.REMARKS != null)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsPublishDetails, "REMARKS", CEnumerator.DBManager.DataTypes.DOUBLE_VAL, oLiveCommentSessions.LiveCommentSession.REMARKS.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    }
                    // A new session always starts with status 1, and the creator is also recorded
                    // as the last editor.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsPublishDetails, "SESSION_STATUS", CEnumerator.DBManager.DataTypes.NUMBER, 1.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsPublishDetails, "CREATED_BY", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    // GetDate is called separately for CREATED_ON and LAST_EDITED_ON, so the two
                    // values come from two reads of the clock.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsPublishDetails, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate().ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsPublishDetails, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsPublishDetails, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate().ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                    // GetSQL builds the LIVE_COMMENT_SESSION insert from the collected parameter
                    // rows; the batch then holds this single statement.
                    lsSqlBatch.Add(Wrench_SQLBank.CSQLManager.GetSQL("LIVE_COMMENT_SESSION", dsPublishDetails));
                }


                // The transaction is opened only after the SQL is built, so a failure while
                // building needs no rollback. If BEGIN fails, the method returns at once with
                // enTran still FAILURE.
                enTran = oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN);

                if (enTran == CEnumerator.ReturnCode.FAILURE)
                {
                    return CEnumerator.ReturnCode.FAILURE;
                }

                // With an empty batch, enRetVal stays FAILURE and the open transaction is rolled
                // back below.
                if (lsSqlBatch.Count > 0)
                {
                    if (oDB.ExecuteSQL(lsSqlBatch) == CEnumerator.ReturnCode.SUCCESS)
                    {

                        enRetVal = CEnumerator.ReturnCode.SUCCESS;
                        // The log entry is made right after the insert succeeds, before any child
                        // helper runs.
                        oDocument.LogOperation(CEnumerator.Document.Operations.CREATE, iSessionId, "has been created.");
                        if (iSessionId > 0 && enRetVal == CEnumerator.ReturnCode.SUCCESS)
                        {

                            // The new id is copied into the request before the helpers are called,
                            // because they receive the whole request and need the session it
                            // belongs to.
                            oLiveCommentSessions.LiveCommentSession.SESSION_ID = iSessionId;
                            // Each helper runs only for a non-empty list. A failure returns
                            // FAILURE at once, and because enTran is still SUCCESS, the finally
                            // block rolls the transaction back.
                            if (oLiveCommentSessions.LiveCommentSessionFiles != null && oLiveCommentSessions.LiveCommentSessionFiles.Count > 0)
                            {
                                if (ManageLiveCommentSessionFiles(oLiveCommentSessions) == CEnumerator.ReturnCode.FAILURE)
                                {
                                    enRetVal = CEnumerator.ReturnCode.FAILURE;
                                    return enRetVal;
                                }
                            }
                            if (oLiveCommentSessions.LiveCommentSessionResources != null && oLiveCommentSessions.LiveCommentSessionResources.Count > 0)
                            {
                                if (ManageLiveCommentSessionResources(oLiveCommentSessions) == CEnumerator.ReturnCode.FAILURE)
                                {
                                    enRetVal = CEnumerator.ReturnCode.FAILURE;
                                    return enRetVal;
                                }
                            }
                            if (oLiveCommentSessions.LiveCommentSessionActvities != null && oLiveCommentSessions.LiveCommentSessionActvities.Count > 0)
                            {
                                if (ManageLiveCommentSessionActvites(oLiveCommentSessions) == CEnumerator.ReturnCode.FAILURE)
                                {
                                    enRetVal = CEnumerator.ReturnCode.FAILURE;
                                    return enRetVal;
                                }
                            }

                            // These run whenever the session row was inserted; the validation
                            // refuses a request without resources or files, and an exception here
                            // is answered FAILURE by the catch while the finally block rolls back.
                            liResourceType = oLiveCommentSessions.LiveCommentSessionResources.Select(x => Convert.ToInt32(x.USER_ID)).ToList();
                            liFileType = oLiveCommentSessions.LiveCommentSessionFiles.Select(x => Convert.ToInt32(x.FILE_ID)).Distinct().ToList();
                            // Activity ids are taken from the RELATED_IDOC_ID of each file,
                            // without duplicates, and this one list object is attached as
                            // SUB_OBJECT_ID to every mail header. The resource user ids above keep
                            // duplicates, so a user listed twice gets two mail entries.
                            liActivityType = oLiveCommentSessions.LiveCommentSessionFiles.Select(x => Convert.ToInt32(x.RELATED_IDOC_ID)).Distinct().ToList();

                            dsResources = new DataSet();
                            moReq = new Wrench_DataContract.Mail.MailRequest();
                            moReq.mailList = new List<Wrench_DataContract.Mail.MailList>();
                            // One mail entry is built per resource user. For three users the
                            // entries get PROCESS_ID 1, 2 and 3, each addressed to a single
                            // internal user.
                            if (liResourceType != null && liResourceType.Count() > 0)
                            {
                                for (int i = 0; i < liResourceType.Count(); i++)
                                {

                                    moList = new Wrench_DataContract.Mail.MailList();
                                    moList.PROCESS_ID = iProcessId;
                                    // Every entry of this request carries the same fixed header
                                    // codes; OBJECT_ID holds only the new session id.
                                    moList.mailHeader = new Wrench_DataContract.Mail.MailHeader
                                    {
                                        OBJECT_ID = new List<int> { iSessionId },
                                        OPERATION_ID = 139,
                                        SUB_OPERATION_ID = 1,
                                        EXT_MAIL_TYPE = 1,
                                        CONTENT_TYPE = 1,
                                        SUB_OBJECT_ID = liActivityType

                                    };
                                    moList.mailInternalUsers = new List<Wrench_DataContract.Mail.MailInternalUser>();
                                    moList.mailInternalUsers.Add(new Wrench_DataContract.Mail.MailInternalUser
                                    {
                                        USER_ID = liResourceType[i],
                                        MAIL_MODE = 0
                                    });
                                    moReq.mailList.Add(moList);
                                    iProcessId = iProcessId + 1;
                                }
                            }
                            // FrameMailStructure fills oDsMailDetails from the request, and a mail
                            // is sent only when its first table comes back with rows.
                            if (moReq != null && moReq.mailList != null && moReq.mailList.Count > 0)
                            {
                                var oMail = new CMail(ref moBaton);
                                oDsMailDetails = new DataSet();
                                oMail.FrameMailStructure(moReq, ref oDsMailDetails);
                                if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                                {
                                    CUtility oUtility1 = new CUtility(ref moBaton);
                                    // The background task gets a CMail built on the baton returned
                                    // by CopyBaton rather than on moBaton, which this method and
                                    // its caller go on using.
                                    Wrench_Shared.CBaton Pobjcontext = oUtility1.CopyBaton(moBaton);
                                    var oMailThread = new CMail(ref Pobjcontext);
                                    // The task is started and not awaited. Mail sending begins
                                    // before the commit below, runs alongside the rest of this
                                    // method, and its outcome does not affect the return value.
                                    Task.Factory.StartNew(() => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.INTERNAL_MAIL, ref oDsMailDetails, true, true));
                                }
                            }
                        }
                    }
                }

                // Only a fully successful path commits. enTran is cleared first so that the
                // finally block does not roll back after a commit, even when the commit itself
                // fails.
                if (enRetVal == CEnumerator.ReturnCode.SUCCESS)
                {
                    if (enTran == CEnumerator.ReturnCode.SUCCESS)
                    {
                        enTran = CEnumerator.ReturnCode.FAILURE;
                        if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            oTools.TransactionErrorLogger("Method Name : " + "CreateLiveCommentSession" + "\t" + " Transaction Commit Failed", null);
                            return CEnumerator.ReturnCode.FAILURE;
                        }
                    }
                }
                else
                {

                    // Any non-success path that reaches here has its open transaction rolled back
                    // here. Clearing enTran first stops the finally block from rolling back a
                    // second time.
                    if (enTran == CEnumerator.ReturnCode.SUCCESS)
                    {
                        enTran = CEnumerator.ReturnCode.FAILURE;
                        if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            oTools.TransactionErrorLogger("Method Name : " + "CreateLiveCommentSession" + "\t" + " Transaction Rollback Failed", null);
                            return CEnumerator.ReturnCode.FAILURE;
                        }
                    }
                }






            }

            catch (Exception oEx)
            {
                // An exception anywhere in the try, including in the mail set-up, becomes FAILURE
                // plus message 1 of the module carrying the exception text.
                enRetVal = CEnumerator.ReturnCode.FAILURE;
                lsResult = new List<string>();

                lsResult.Add(oEx.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.LIVE_COMMENT_SESSION, 1, lsResult), "",
                                                            -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
            }
            finally
            {
                // Every exit that left a transaction open arrives here with enTran still SUCCESS,
                // whether it was an early return after BEGIN or an exception.
                if (enTran == CEnumerator.ReturnCode.SUCCESS)
                {
                    if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        oTools.TransactionErrorLogger("Method Name : " + "CreateLiveCommentSession" + "\t" + " Transaction Rollback Failed", null);
                    }
                }

                // Diagnosis is stopped on every exit, matching the START at the top of the try.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STOP);
                oCDiagnostics = null;
                oDB = null;
                lsSqlBatch = null;
                oTools = null;
                lsResult = null;
                dsPublishDetails = null;
                oDocument = null;
            }

            // Reached after the normal path or the catch. Early returns inside the try skip this
            // line but still run the finally block first.
            return enRetVal;
        }
        /// <summary>
        /// Updates only the supplied session fields and resources, without a database transaction.
        /// It returns SUCCESS after the row update, or WARNING when the resource helper fails. When
        /// there are no session fields to write, the result stays FAILURE unless the resource
        /// helper fails.
        /// </summary>
        public CEnumerator.ReturnCode UpdateLiveCommentSession(Wrench_DataContract.Document.LiveCommentSessions oLiveCommentSessions)
        {
            CEnumerator.ReturnCode enRetVal = CEnumerator.ReturnCode.FAILURE;
            Wrench_Utilities.CDiagnostics oCDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDB = null;
            Wrench_Utilities.CTools oTools = null;
            CDocument oDocument = null;
            DataSet dsLiveCommentSessionDetails = null;
            List<string> lsSqlBatch = null;
            List<string> lsFilter = null;
            List<string> lsResult = null;
            // Stays -1 unless the request carries a session; TryParse below sets it to 0 when the
            // id text does not parse.
            int iSessionId = -1;
            string sQueryCondition = string.Empty;
            List<Wrench_DataContract.Document.LiveCommentSessionFiles> oCommentSessionFiles = new List<Wrench_DataContract.Document.LiveCommentSessionFiles>();
            List<Wrench_DataContract.Document.LiveCommentSessionResources> oCommentSessionResources = new List<Wrench_DataContract.Document.LiveCommentSessionResources>();
            List<Wrench_DataContract.Document.LiveCommentSessionActvities> oCommentSessionActvities = new List<Wrench_DataContract.Document.LiveCommentSessionActvities>();
            List<int> liFileType = new List<int>();
            List<int> liResourceType = new List<int>();
            List<int> liActivityType = new List<int>();
            DataSet dsResources = new DataSet();
            List<string> lsSessionPublish = new List<string>();
            // Holds the session row as read before the update, so the stored expiry can be
            // compared with the new one.
            DataSet oSessionInfo = null;

            Wrench_DataContract.Mail.MailRequest moReq = null;
            Wrench_DataContract.Mail.MailList moList = null;
            DataSet oDsMailDetails = null;
            int iProcessId = 1;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                oTools = new Wrench_Utilities.CTools(ref moBaton);
                if (oLiveCommentSessions == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.LIVE_COMMENT_SESSION, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    return enRetVal;
                }
                if (ValidateUpdateLiveCommentSession(oLiveCommentSessions) == CEnumerator.ReturnCode.FAILURE)
                {
                    return enRetVal;
                }
                oDocument = new CDocument(ref moBaton);
                lsSqlBatch = new List<string>();

                if (oLiveCommentSessions.LiveCommentSession != null)
                {

                    dsLiveCommentSessionDetails = new DataSet();
                    // The id is read from its text form, so a value that is not a whole number
                    // leaves iSessionId at 0.
                    int.TryParse(oLiveCommentSessions.LiveCommentSession.SESSION_ID.ToString(), out iSessionId);
                    // Each field is written only when it carries a usable value. An empty name, a
                    // DateTime.MinValue expiry and a viewer type that is not positive are treated
                    // as not supplied and keep their stored values.
                    if (oLiveCommentSessions.LiveCommentSession.SESSION_NAME != null && oLiveCommentSessions.LiveCommentSession.SESSION_NAME.Length > 0)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsLiveCommentSessionDetails, "SESSION_NAME", CEnumerator.DBManager.DataTypes.DOUBLE_VAL, oLiveCommentSessions.LiveCommentSession.SESSION_NAME, CEnumerator.DBManager.DBOperators.EQUALS);
                    }
                    if (oLiveCommentSessions.LiveCommentSession.EXPIRY_DATE.HasValue && oLiveCommentSessions.LiveCommentSession.EXPIRY_DATE != DateTime.MinValue)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsLiveCommentSessionDetails, "EXPIRY_DATE", CEnumerator.DBManager.DataTypes.DATE, oLiveCommentSessions.LiveCommentSession.EXPIRY_DATE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    }
                    if (oLiveCommentSessions.LiveCommentSession.REMINDER_DAYS.HasValue)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsLiveCommentSessionDetails, "REMINDER_DAYS", CEnumerator.DBManager.DataTypes.NUMBER, oLiveCommentSessions.LiveCommentSession.REMINDER_DAYS.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    }
                    if (oLiveCommentSessions.LiveCommentSession.VIEWER_TYPE_ID.HasValue && oLiveCommentSessions.LiveCommentSession.VIEWER_TYPE_ID > 0)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsLiveCommentSessionDetails, "VIEWER_TYPE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oLiveCommentSessions.LiveCommentSession.VIEWER_TYPE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    }
                    if (oLiveCommentSessions.LiveCommentSession.REMARKS != null)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsLiveCommentSessionDetails, "REMARKS", CEnumerator.DBManager.DataTypes.DOUBLE_VAL, oLiveCommentSessions.LiveCommentSession.REMARKS.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    }
                    // The editor and edit time are always set, so any update of the session row
                    // also records who changed it and when.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsLiveCommentSessionDetails, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsLiveCommentSessionDetails, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate().ToString(), CEnumerator.DBManager.DBOperators.EQUALS);


                    if (dsLiveCommentSessionDetails != null && dsLiveCommentSessionDetails.Tables.Count > 0 && dsLiveCommentSessionDetails.Tables[0].Rows.Count > 0)
                    {
                        // The SET clause is built from the collected parameter rows, using the
                        // client time zone held in moBaton.
                        sQueryCondition = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsLiveCommentSessionDetails);
                        lsFilter = new List<string>();
                        lsFilter.Add(sQueryCondition);
                        // Query 1060 takes the SET clause first and the session id second, in that
                        // order.
                        lsFilter.Add(iSessionId.ToString());
                        lsSqlBatch.Add(Wrench_SQLBank.CSQLManager.GetSQL((CEnumerator.Modules.LIVE_COMMENT_SESSION), 1060, lsFilter));
                    }
                }
                if (lsSqlBatch.Count > 0)
                {
                    // The current row is read with query 378 before the update runs. After
                    // ExecuteSQL it would already hold the new expiry, and no change could be
                    // detected.
                    oSessionInfo = new DataSet();
                    lsFilter = new List<string>();
                    lsFilter.Add(iSessionId.ToString());
                    oSessionInfo = oDB.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.LIVE_COMMENT_SESSION, 378, lsFilter), false);

                    // A failed update returns FAILURE at once, before resources or mail are
                    // touched.
                    if (oDB.ExecuteSQL(lsSqlBatch) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        enRetVal = CEnumerator.ReturnCode.SUCCESS;
                    }
                    else
                    {
                        return enRetVal;
                    }
                }

                // A resource failure does not stop the method: the result drops to WARNING and the
                // expiry check below still runs.
                if (oLiveCommentSessions.LiveCommentSessionResources != null)
                {
                    if (oLiveCommentSessions.LiveCommentSessionResources != null && oLiveCommentSessions.LiveCommentSessionResources.Count > 0)
                    {
                        if (ManageLiveCommentSessionResources(oLiveCommentSessions) == CEnumerator.ReturnCode.FAILURE)
                        {
                            enRetVal = CEnumerator.ReturnCode.WARNING;
                        }
                    }
                }
                //If EXPIRY_DATE changed do the Firing of Mail
                if (oLiveCommentSessions.LiveCommentSession.EXPIRY_DATE.HasValue && oLiveCommentSessions.LiveCommentSession.EXPIRY_DATE != DateTime.MinValue)
                {
                    // iUpdateSendMail becomes 1 only when the stored expiry differs from the
                    // submitted one, is missing, or does not parse.
                    DateTime dtExpiry = DateTime.MinValue, dtEntryDate = DateTime.MinValue;
                    int iUpdateSendMail = 0;

                    // When query 378 returns no row, no mail is sent even though an expiry was
                    // supplied.
                    if (oSessionInfo != null && oSessionInfo.Tables.Count > 0 && oSessionInfo.Tables[0].Rows.Count > 0)
                    {
                        // A database null is not a C# null, so it passes the first test, then
                        // becomes an empty string that fails to parse. That sends control to the
                        // else branch below.
                        if (oSessionInfo.Tables[0].Rows[0]["EXPIRY_DATE"] != null && DateTime.TryParse(oSessionInfo.Tables[0].Rows[0]["EXPIRY_DATE"].ToString(), out dtExpiry) && oSessionInfo.Tables[0].Rows[0]["EXPIRY_DATE"].ToString().Length > 0)
                        {
                            if (DateTime.TryParse(oSessionInfo.Tables[0].Rows[0]["EXPIRY_DATE"].ToString(), out dtExpiry))
                            {
                                if (DateTime.TryParse(oLiveCommentSessions.LiveCommentSession.EXPIRY_DATE.ToString(), out dtEntryDate))
                                {
                                    // Both values are compared after a text round trip. A stored
                                    // expiry equal to the submitted one gives no mail, and any
                                    // difference gives one.
                                    if (dtExpiry != dtEntryDate)
                                    {
                                        iUpdateSendMail = 1;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A stored expiry that is empty or does not parse counts as a change,
                            // so setting an expiry for the first time mails the users.
                            iUpdateSendMail = 1;
                        }
                    }
                    if (iUpdateSendMail == 1)
                    {
                        dsResources = new DataSet();
                        lsFilter = new List<string>();
                        lsFilter.Add(iSessionId.ToString());
                        lsSessionPublish = new List<string>();
                        // Queries 375 and 376 run as one batch, giving the session's users in
                        // table 0 and its files in table 1.
                        lsSessionPublish.Add(Wrench_SQLBank.CSQLManager.GetSQL((CEnumerator.Modules.LIVE_COMMENT_SESSION), 375, lsFilter));
                        lsSessionPublish.Add(Wrench_SQLBank.CSQLManager.GetSQL((CEnumerator.Modules.LIVE_COMMENT_SESSION), 376, lsFilter));
                        dsResources = oDB.GetData(lsSessionPublish, false);
                        // Both tables must have rows. If either is empty, the lists stay empty, no
                        // mail entries are built and nothing is sent.
                        if (dsResources != null && dsResources.Tables.Count > 1 && dsResources.Tables[0].Rows.Count > 0 && dsResources.Tables[1].Rows.Count > 0)
                        {
                            // Field<int> requires the column to hold int values, and the user ids
                            // are made distinct so each user is mailed once.
                            liResourceType = dsResources.Tables[0].AsEnumerable().Select(x => x.Field<int>("USER_ID")).Distinct().ToList();
                            liFileType = dsResources.Tables[1].AsEnumerable().Select(x => x.Field<int>("FILE_ID")).Distinct().ToList();
                            liActivityType = dsResources.Tables[1].AsEnumerable().Select(x => x.Field<int>("RELATED_IDOC_ID")).Distinct().ToList();
                        }
                        dsResources = new DataSet();
                        moReq = new Wrench_DataContract.Mail.MailRequest();
                        moReq.mailList = new List<Wrench_DataContract.Mail.MailList>();
                        if (liResourceType != null && liResourceType.Count() > 0)
                        {
                            for (int i = 0; i < liResourceType.Count(); i++)
                            {
                                moList = new Wrench_DataContract.Mail.MailList();
                                moList.PROCESS_ID = iProcessId;
                                // As in create, there is one entry per user with PROCESS_ID
                                // counting up from 1. This header uses the codes 140 and 2 and the
                                // activity list read back from the database.
                                moList.mailHeader = new Wrench_DataContract.Mail.MailHeader
                                {
                                    OBJECT_ID = new List<int> { iSessionId },
                                    OPERATION_ID = 140,
                                    SUB_OPERATION_ID = 2,
                                    EXT_MAIL_TYPE = 1,
                                    CONTENT_TYPE = 1,
                                    SUB_OBJECT_ID = liActivityType
                                };
                                moList.mailInternalUsers = new List<Wrench_DataContract.Mail.MailInternalUser>();
                                moList.mailInternalUsers.Add(new Wrench_DataContract.Mail.MailInternalUser
                                {
                                    USER_ID = liResourceType[i],
                                    MAIL_MODE = 0
                                });
                                moReq.mailList.Add(moList);
                                iProcessId = iProcessId + 1;
                            }
                        }
                        if (moReq != null && moReq.mailList != null && moReq.mailList.Count > 0)
                        {
                            var oMail = new CMail(ref moBaton);
                            oDsMailDetails = new DataSet();
                            oMail.FrameMailStructure(moReq, ref oDsMailDetails);
                            if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                            {
                                CUtility oUtility1 = new CUtility(ref moBaton);
                                Wrench_Shared.CBaton Pobjcontext = oUtility1.CopyBaton(moBaton);
                                var oMailThread = new CMail(ref Pobjcontext);
                                // Sending runs on a background task built on the baton from
                                // CopyBaton and is not awaited, so mail problems do not change the
                                // result returned here.
                                Task.Factory.StartNew(() => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.INTERNAL_MAIL, ref oDsMailDetails, true, true));
                            }
                        }
                    }

                }

                // Returning from inside the try still runs the finally block.
                return enRetVal;
            }
            catch (Exception oEx)
            {
                lsResult = new List<string>();
                lsResult.Add(oEx.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.LIVE_COMMENT_SESSION, 1, lsResult), "",
                                                            -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
            }
            finally
            {
                // Stops diagnosis and drops local references on every exit; no transaction was
                // opened here, so nothing needs rolling back.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STOP);
                oCDiagnostics = null;
                oDB = null;
                lsSqlBatch = null;
                lsFilter = null;
                oTools = null;
                lsResult = null;
                dsLiveCommentSessionDetails = null;
                oSessionInfo = null;
                dsResources = null;
            }
            // Reached only after the catch, and enRetVal keeps whatever value it had when the
            // exception was thrown.
            return enRetVal;
        }
    }
}
