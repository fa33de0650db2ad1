/*
 * Turns a LiveCommentSessions request into a batch of SQL statements and runs the whole batch in
 * one ExecuteSQL call. ManageLiveCommentSessionResources sorts session resources by OPERATION_ID
 * into delete, record-check and parameter-built statements. After a successful batch, and only if
 * the session itself is not NoChange, it frames one mail per deleted or unchanged resource and
 * sends them on a background task. ManageLiveCommentSessionActvites does the same sorting for
 * activities and sends no mail. Both methods write messages and diagnostics through the shared
 * moBaton and start from Failure. They return NoRecordsFound when nothing was queued, and they log
 * exceptions instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Net.Mail;
using Wrench_Utilities;
using Wrench_Radar;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_DataContract.Document;
using Wrench_DataContract.Mail;
using Newtonsoft.Json;
using System.Xml.Serialization;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region "Class \"CDocument\" - Business logic for \"Docuemnts\" centric objects. - (UIA - 141)"

        /// <summary>
        /// Returns Success only when a non-empty batch ran successfully, NoRecordsFound when no
        /// statement was queued, and Failure for null input, failed validation, a failed batch or
        /// an exception raised before the batch result is known.
        /// </summary>
        private ReturnCode ManageLiveCommentSessionResources(LiveCommentSessions oLiveCommentSessions)
        {
            // Starting from Failure lets the early returns and the catch block report failure
            // without assigning a code themselves.
            ReturnCode functionReturnValue = ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CDocument oCDocument = null;
            DataSet oDS = null;
            List<string> oSQLs = null;
            List<string> oParams = null;
            int sessionId = -1;
            string user = string.Empty;
            List<LiveCommentSessionFiles> oLiveCommentSessionFiles = new List<LiveCommentSessionFiles>();
            List<LiveCommentSessionResources> oLiveCommentSessionResources = new List<LiveCommentSessionResources>();
            List<LiveCommentSessionActvities> oLiveCommentSessionActvities = new List<LiveCommentSessionActvities>();
            List<LiveCommentSessionResources> oLiveCommentSessionList = new List<LiveCommentSessionResources>();
            List<LiveCommentSessionResources> oLiveCommentSessionList1 = new List<LiveCommentSessionResources>();
            MailRequest oMailRequest = null;
            MailList oMailList = null;
            DataSet oDsMailDetails = null;
            // Each MailList added in either mail loop takes the next process id. For example, two
            // deleted users and one unchanged user get ids 1, 2 and 3.
            int mailProcessID = 1;
            CMail oMail = null;
            DataSet dsIdocDs = null;
            List<int> oIdocIds = new List<int>();

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.PrologPreProcessing);
                //Check for Business Object.
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                // The null check has to come before validation, because validation and every later
                // step read members of the request.
                if (oLiveCommentSessions is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)Modules.Document, 2, null), "", -1, -1, "", 1, null, MessageType.Debug, null, ReturnCode.BONull);
                    return functionReturnValue;
                }
                //Validation
                if (ValidateManageLiveCommentSessionResources(oLiveCommentSessions) == ReturnCode.ValidationFailed)
                {
                    return functionReturnValue;
                }
                oCDocument = new CDocument(ref moBaton);
                oSQLs = new List<string>();

                // int.TryParse sets sessionId to 0 when SESSION_ID's text is not an integer. In
                // that case every statement below is built with 0, not with the initial -1.
                int.TryParse(oLiveCommentSessions.LiveCommentSession.SESSION_ID.ToString(), out sessionId);
                if (oLiveCommentSessions.LiveCommentSessionResources != null && oLiveCommentSessions.LiveCommentSessionResources.Count > 0)
                {
                    // The deleted resources are kept in oLiveCommentSessionList because the mail
                    // step reuses them. Each one queues two statements with the same session and
                    // user parameters: the resource delete and the
                    // LiveCommentSessionFiles_Delete_Bulk entry.
                    oLiveCommentSessionList = oLiveCommentSessions.LiveCommentSessionResources.Where(x => x.OPERATION_ID == (int)OperationTypes.Delete).ToList();
                    for (int i = 0; i < oLiveCommentSessionList.Count; i++)
                    {
                        oParams = new List<string>();
                        oParams.Add(sessionId.ToString());
                        oParams.Add(oLiveCommentSessionList[i].USER_ID.ToString());
                        oSQLs.Add(CSQLManager.GetSQL(Modules.Document, (int)iSQLExtensions.LiveCommentSessionResources_Delete, oParams));
                        oSQLs.Add(CSQLManager.GetSQL(Modules.Document, (int)iSQLExtensions.LiveCommentSessionFiles_Delete_Bulk, oParams));
                    }

                    // For new resources the parameter order is resource type, session, user. This
                    // differs from the session-then-user order the delete entries take.
                    oLiveCommentSessionResources = oLiveCommentSessions.LiveCommentSessionResources.Where(x => x.OPERATION_ID == (int)OperationTypes.New).ToList();
                    for (int i = 0; i < oLiveCommentSessionResources.Count; i++)
                    {
                        oParams = new List<string>();
                        oParams.Add(oLiveCommentSessionResources[i].RESOURCE_TYPE.ToString());
                        oParams.Add(sessionId.ToString());
                        oParams.Add(oLiveCommentSessionResources[i].USER_ID.ToString());
                        oSQLs.Add(CSQLManager.GetSQL(Modules.Document, (int)iSQLExtensions.LiveCommentSessionResources_Record_Check, oParams));
                    }

                    // The NoChange resources are also stored in oLiveCommentSessionList1 for the
                    // mail step. For each one, equality parameters on session, user and resource
                    // type go into a DataSet, and GetSQL builds a statement for
                    // LIVE_COMMENT_SESSION_RESOURCES from it.
                    oLiveCommentSessionResources = oLiveCommentSessions.LiveCommentSessionResources.Where(x => x.OPERATION_ID == (int)OperationTypes.NoChange).ToList();
                    oLiveCommentSessionList1 = oLiveCommentSessionResources;
                    for (int i = 0; i < oLiveCommentSessionResources.Count; i++)
                    {
                        DataSet oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "SESSION_ID", DBManager.DataTypes.Number, sessionId.ToString(), DBManager.DBOperators.Eq);
                        CSQLManager.MakeParm(ref oDs, "USER_ID", DBManager.DataTypes.Number, oLiveCommentSessionResources[i].USER_ID.ToString(), DBManager.DBOperators.Eq);
                        CSQLManager.MakeParm(ref oDs, "RESOURCE_TYPE", DBManager.DataTypes.Number, oLiveCommentSessionResources[i].RESOURCE_TYPE.ToString(), DBManager.DBOperators.Eq);
                        oSQLs.Add(CSQLManager.GetSQL("LIVE_COMMENT_SESSION_RESOURCES", oDs));
                    }
                }

                // Statements run in the order they were queued (deletes, then record checks, then
                // NoChange statements) in one ExecuteSQL call. An empty list skips the database
                // and the mail step entirely.
                if (oSQLs.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(oSQLs) == ReturnCode.Success)
                    {
                        functionReturnValue = ReturnCode.Success;
                    }
                }
                else
                {
                    functionReturnValue = ReturnCode.NoRecordsFound;
                }

                // From this point on, functionReturnValue is already Success. An exception thrown
                // while building or framing mail is logged by the catch block but does not change
                // the returned code.
                if (functionReturnValue == ReturnCode.Success)
                {
                    // The session's own OPERATION_ID controls mailing. If it is NoChange, no mail
                    // is sent, even when individual resources were deleted.
                    if (oLiveCommentSessions.LiveCommentSession.OPERATION_ID != (int)OperationTypes.NoChange)
                    {
                        oMailRequest = new MailRequest();
                        oMailRequest.mailList = new List<MailList>();
                        // Each deleted resource gets its own MailList, addressed to that user
                        // alone, with header OPERATION_ID 141 and SUB_OPERATION_ID 3.
                        if (oLiveCommentSessionList != null && oLiveCommentSessionList.Count() > 0)
                        {
                            for (int i = 0; i < oLiveCommentSessionList.Count(); i++)
                            {
                                oMailList = new MailList();
                                oMailList.PROCESS_ID = mailProcessID;
                                //Assigning MailList details
                                oMailList.mailHeader = new MailHeader
                                {
                                    OBJECT_ID = new List<int> { sessionId },
                                    OPERATION_ID = 141,
                                    SUB_OPERATION_ID = 3,
                                    EXT_MAIL_TYPE = 1,
                                    CONTENT_TYPE = 1
                                };
                                oMailList.mailInternalUsers = new List<MailInternalUser>
                                {
                                    new MailInternalUser { USER_ID = (int)oLiveCommentSessionList[i].USER_ID, MAIL_MODE = 0}
                                };
                                oMailRequest.mailList.Add(oMailList);
                                mailProcessID++;
                            }
                        }
                        // For unchanged resources, the session's IDOC ids are read once through
                        // SQL entry 372. Every mail header then shares that same id list as
                        // SUB_OBJECT_ID.
                        if (oLiveCommentSessionList1 != null && oLiveCommentSessionList1.Count() > 0)
                        {
                            dsIdocDs = new DataSet();
                            oParams = new List<string>();
                            oParams.Add(sessionId.ToString());
                            dsIdocDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.Document, 372, oParams));
                            if (dsIdocDs != null && dsIdocDs.Tables.Count > 0 && dsIdocDs.Tables[0].Rows.Count > 0)
                            {
                                // Distinct removes repeated ids across rows. If the query returns
                                // no rows, the empty list created at declaration is used instead.
                                oIdocIds = dsIdocDs.Tables[0].AsEnumerable().Select(x => x.Field<int>("IDOC_ID")).Distinct().ToList();
                            }
                            // Each unchanged resource gets one MailList addressed to its user,
                            // with header OPERATION_ID 139 and SUB_OPERATION_ID 1.
                            for (int i = 0; i < oLiveCommentSessionList1.Count(); i++)
                            {
                                oMailList = new MailList();
                                oMailList.PROCESS_ID = mailProcessID;
                                //Assigning MailList details
                                oMailList.mailHeader = new MailHeader
                                {
                                    OBJECT_ID = new List<int> { sessionId },
                                    OPERATION_ID = 139,
                                    SUB_OPERATION_ID = 1,
                                    EXT_MAIL_TYPE = 1,
                                    CONTENT_TYPE = 1,
                                    SUB_OBJECT_ID = oIdocIds
                                };
                                oMailList.mailInternalUsers = new List<MailInternalUser>
                                {
                                    new MailInternalUser { USER_ID = (int)oLiveCommentSessionList1[i].USER_ID, MAIL_MODE = 0}
                                };
                                oMailRequest.mailList.Add(oMailList);
                                mailProcessID++;
                            }

                        }
                        // FrameMailStructure fills oDsMailDetails from the request. Sending starts
                        // only if that DataSet's first table has at least one row.
                        if (oMailRequest != null && oMailRequest.mailList != null && oMailRequest.mailList.Count > 0)
                        {
                            oMail = new CMail(ref moBaton);

                            // Sending emails Async.                    
                            oDsMailDetails = new DataSet();
                            oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails);
                            if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                            {
                                CUtility oCUtility = new CUtility(ref moBaton);
                                // The background CMail is built on the baton returned by
                                // CopyBaton, not on moBaton, which the rest of this method keeps
                                // using.
                                CBaton oBaton = oCUtility.CopyBaton(moBaton);
                                CMail oMailThread = new CMail(ref oBaton);
                                // The task is started and not awaited. The method can therefore
                                // return before sending finishes, and the outcome of sending never
                                // reaches the return code.
                                System.Threading.Tasks.Task.Factory.StartNew(() => { oMailThread.MailOperationsBulk(Wrench_Shared.CEnumerator.Mail.Operations.MailSend, ref oDsMailDetails, true, true); });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1, logged as SystemError.
                // The return value keeps whatever it held when the exception was thrown.
                oParams = new List<string>();
                oParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)Modules.Document, 1, oParams), "", -1, -1, "", 1, null, MessageType.Debug, null, ReturnCode.SystemError);
            }
            finally
            {
                // Because this runs in finally, the epilog diagnostic fires on every exit,
                // including the early returns for null input and failed validation.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EpilogPostProcessing);

                //Free the objects
                oDiagnostics = null;
                oDBManager = null;
                oParams = null;
                oSQLs = null;
                oDS = null;
                oLiveCommentSessions = null;
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Applies activity changes for a live comment session. Only Delete and NoChange activities
        /// produce statements; activities with any other OPERATION_ID are ignored. The return codes
        /// follow the same rules as the resource method, and no mail is sent.
        /// </summary>
        public ReturnCode ManageLiveCommentSessionActvites(LiveCommentSessions oLiveCommentSessions)
        {
            ReturnCode functionReturnValue = ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            CDocument oCDocument = null;
            DataSet oDS = null;
            List<string> oSQLs = null;
            List<string> oParams = null;
            int sessionId = -1;
            string user = string.Empty;
            List<LiveCommentSessionFiles> oLiveCommentSessionFiles = new List<LiveCommentSessionFiles>();
            List<LiveCommentSessionResources> oLiveCommentSessionResources = new List<LiveCommentSessionResources>();
            List<LiveCommentSessionActvities> oLiveCommentSessionActvities = new List<LiveCommentSessionActvities>();
            try
            {
                // The prolog diagnostic is paired with the epilog in finally, so both fire even
                // when the method returns early.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.PrologPreProcessing);
                //Check for Business Object.
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                if (oLiveCommentSessions is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)Modules.Document, 2, null), "", -1, -1, "", 1, null, MessageType.Debug, null, ReturnCode.BONull);
                    return functionReturnValue;
                }

                //Validation
                if (ValidateManageLiveCommentSessionActvites(oLiveCommentSessions) == ReturnCode.ValidationFailed)
                {
                    return functionReturnValue;
                }
                oCDocument = new CDocument(ref moBaton);
                oSQLs = new List<string>();

                // As in the resource method, a session id that does not parse becomes 0, and
                // statements are still queued with it.
                int.TryParse(oLiveCommentSessions.LiveCommentSession.SESSION_ID.ToString(), out sessionId);

                if (oLiveCommentSessions.LiveCommentSessionActvities != null && oLiveCommentSessions.LiveCommentSessionActvities.Count > 0)
                {
                    oLiveCommentSessionActvities = oLiveCommentSessions.LiveCommentSessionActvities.Where(x => x.OPERATION_ID == (int)OperationTypes.Delete).ToList();
                    for (int i = 0; i < oLiveCommentSessionActvities.Count; i++)
                    {
                        // A delete is queued only when USER_ID, FILE_ID and COMMENT_FILE_ID are
                        // all present and positive. For example, FILE_ID 0 queues nothing; if
                        // nothing else is queued, the method returns NoRecordsFound.
                        if (oLiveCommentSessionActvities[i].USER_ID != null && oLiveCommentSessionActvities[i].USER_ID > 0)
                            if (oLiveCommentSessionActvities[i].FILE_ID != null && oLiveCommentSessionActvities[i].FILE_ID > 0)
                                if (oLiveCommentSessionActvities[i].COMMENT_FILE_ID != null && oLiveCommentSessionActvities[i].COMMENT_FILE_ID > 0)
                                {
                                    oParams = new List<string>();
                                    oParams.Add(sessionId.ToString());
                                    oParams.Add(oLiveCommentSessionActvities[i].USER_ID.ToString());
                                    oParams.Add(oLiveCommentSessionActvities[i].FILE_ID.ToString());
                                    oParams.Add(oLiveCommentSessionActvities[i].COMMENT_FILE_ID.ToString());
                                    oSQLs.Add(CSQLManager.GetSQL(Modules.Document, (int)iSQLExtensions.LiveCommentSessionActvities_Delete, oParams));
                                }
                    }

                    // NoChange activities are not filtered by the positive-id checks used for
                    // deletes; every one of them queues a statement.
                    oLiveCommentSessionActvities = oLiveCommentSessions.LiveCommentSessionActvities.Where(x => x.OPERATION_ID == (int)OperationTypes.NoChange).ToList();
                    for (int i = 0; i < oLiveCommentSessionActvities.Count; i++)
                    {
                        DataSet oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "SESSION_ID", DBManager.DataTypes.Number, sessionId.ToString(), DBManager.DBOperators.Eq);
                        CSQLManager.MakeParm(ref oDs, "FILE_ID", DBManager.DataTypes.Number, oLiveCommentSessionActvities[i].FILE_ID.ToString(), DBManager.DBOperators.Eq);
                        CSQLManager.MakeParm(ref oDs, "COMMENT_FILE_ID", DBManager.DataTypes.Number, oLiveCommentSessionActvities[i].COMMENT_FILE_ID.ToString(), DBManager.DBOperators.Eq);
                        CSQLManager.MakeParm(ref oDs, "USER_ID", DBManager.DataTypes.Number, oLiveCommentSessionActvities[i].USER_ID.ToString(), DBManager.DBOperators.Eq);
                        CSQLManager.MakeParm(ref oDs, "FILE_TYPE", DBManager.DataTypes.Number, oLiveCommentSessionActvities[i].FILE_TYPE.ToString(), DBManager.DBOperators.Eq);
                        // REMARKS is added as a parameter only when it is non-null. When it is
                        // null, the statement is built without a REMARKS parameter.
                        if (oLiveCommentSessionActvities[i].REMARKS != null)
                        {
                            CSQLManager.MakeParm(ref oDs, "REMARKS", DBManager.DataTypes.Text, oLiveCommentSessionActvities[i].REMARKS.ToString(), DBManager.DBOperators.Eq);
                        }
                        // COMMENTED_ON and LAST_EDITED_ON each come from their own GetDate call at
                        // millisecond accuracy, so they are set at the time this request is
                        // processed.
                        CSQLManager.MakeParm(ref oDs, "COMMENTED_ON", DBManager.DataTypes.Date, oTools.GetDate(TimeAccuracy.Milisecondly).ToString(), DBManager.DBOperators.Eq);
                        CSQLManager.MakeParm(ref oDs, "LAST_EDITED_ON", DBManager.DataTypes.Date, oTools.GetDate(TimeAccuracy.Milisecondly).ToString(), DBManager.DBOperators.Eq);
                        // The parameters are all equality conditions. GetSQL combines them with
                        // the LIVE_COMMENT_SESSION_ACTVITIES table name to build one statement per
                        // activity.
                        oSQLs.Add(CSQLManager.GetSQL("LIVE_COMMENT_SESSION_ACTVITIES", oDs));
                    }
                }

                // All queued activity statements run together in one ExecuteSQL call. Any result
                // other than Success leaves the return value at Failure.
                if (oSQLs.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(oSQLs) == ReturnCode.Success)
                    {
                        functionReturnValue = ReturnCode.Success;
                    }
                }
                else
                {
                    functionReturnValue = ReturnCode.NoRecordsFound;
                }
            }
            catch (Exception ex)
            {
                // The error is logged through moBaton with message 1 and SystemError; the method
                // still returns normally.
                oParams = new List<string>();
                oParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)Modules.Document, 1, oParams), "", -1, -1, "", 1, null, MessageType.Debug, null, ReturnCode.SystemError);
            }
            finally
            {
                // The epilog diagnostic runs before the locals are set to null. Setting the
                // parameter to null affects only this method's copy of the reference.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.EpilogPostProcessing);

                //Free the objects
                oDiagnostics = null;
                oDBManager = null;
                oParams = null;
                oSQLs = null;
                oDS = null;
                oLiveCommentSessions = null;
            }

            return functionReturnValue;
        }

        #endregion
    }
}
