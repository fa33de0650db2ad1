/*
 * Accepts the selected requests of a change request and builds and sends notification mails for a
 * change request. AcceptRequest turns each input request row into prepared statements, collects
 * them in one list and hands the whole list to a single ExecuteSQL call after the loop, so an
 * invalid row stops the call before anything is executed. SendMail queries recipients and per-user
 * object sets, groups users who share an object set into one mail each, frames the mail data and
 * hands it to a background task. Both methods report problems through moBaton.Messages and return
 * FAILURE unless they reach their success step.
 */
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Wrench_DataContract;
using Wrench_DataContract.ChangeManagement;
using Wrench_DataContract.Mail;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CChangeManagement
    {
        /// <summary>
        /// Expects a table named INPUT_MAIN whose first row holds CR_ID, and a table named
        /// INPUT_CR_REQUESTS whose rows hold REQUEST_ID and ACCEPT_COMMENTS. Returns SUCCESS only
        /// when at least one statement was prepared and ExecuteSQL reports SUCCESS; every other
        /// path leaves FAILURE.
        /// </summary>
        public CEnumerator.ReturnCode AcceptRequest(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDsQuery = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            List<string> oLstPreparedSQL = null;
            // -1 marks an id that has not been parsed yet; TryParse overwrites it.
            int iCRId = -1;
            int iRequestId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DurationStart);

                // The checks short-circuit from left to right, so the table count and row count
                // are tested before any row is read. DataTableCollection returns null for an
                // unknown name, so a missing INPUT_MAIN table throws here and ends in the catch
                // block.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables[0].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CR_ID"].ToString(), out iCRId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)ChMessages.MessageCodes.INSUFF_PARMS));
                    return eReturnCode;
                }
                else
                {
                    // Any result other than Successful ends the call with FAILURE before any
                    // statement is prepared.
                    if (ValidateAcceptRequest(oDsInput) != CEnumerator.ReturnCode.Successful) { return eReturnCode; }

                    CTools oTools = new CTools(ref moBaton);
                    oLstPreparedSQL = new List<string>();

                    // Each request row adds three statements to the batch: template 1004, template
                    // 1005 and a comment insert. For example, two request rows give six
                    // statements.
                    for (int i = 0; i < oDsInput.Tables["INPUT_CR_REQUESTS"].Rows.Count; i++)
                    {
                        // A non-numeric REQUEST_ID aborts the whole call. Statements already
                        // prepared for earlier rows are dropped, because nothing runs until after
                        // the loop.
                        if (!int.TryParse(oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[i]["REQUEST_ID"].ToString(), out iRequestId))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)ChMessages.MessageCodes.INSUFF_PARMS));
                            return eReturnCode;
                        }

                        oDsQuery = new DataSet();
                        CSQLManager.MakeParm(ref oDsQuery, "REQUEST_STATUS", CEnumerator.DBManager.DataTypes.Integer, ((int)ChMessages.ChangeRequestStatus.Accepted).ToString(), CEnumerator.DBManager.DBOperators.assignment);
                        CSQLManager.MakeParm(ref oDsQuery, "ACCEPTED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.assignment);
                        CSQLManager.MakeParm(ref oDsQuery, "ACCEPTED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.DateTimeAsStr13, true), CEnumerator.DBManager.DBOperators.assignment);
                        CSQLManager.MakeParm(ref oDsQuery, "ACCEPTED_REMARKS", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[i]["ACCEPT_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.assignment);
                        // The SET clause is built once per row from these four assignments and the
                        // client time zone. It is then shared by both update templates below.
                        string sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsQuery);

                        #region Query for Updating CR Status to Accepted for Selected Request
                        // The parameters are positional for template 1004: the SET clause, then
                        // the CR id, then the request id.
                        List<string> SqlParm = new List<string>();
                        SqlParm.Add(sSetStatement);
                        SqlParm.Add(iCRId.ToString());
                        SqlParm.Add(iRequestId.ToString());

                        oLstPreparedSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, 1004, SqlParm));
                        #endregion

                        // Template 1005 gets a fresh list holding the same three values in the
                        // same order.
                        SqlParm = new List<string>();
                        SqlParm.Add(sSetStatement);
                        SqlParm.Add(iCRId.ToString());
                        SqlParm.Add(iRequestId.ToString());
                        oLstPreparedSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, 1005, SqlParm));

                        #region Query for Inserting Comments for Request
                        // A new comment id is requested for every row, so each request's comment
                        // row gets its own COMMENT_ID.
                        int iCommentCode = GetNextId(CEnumerator.ChangeProposal.Identifiers.CommentCode, 1);
                        DataSet oDsComments = new DataSet();
                        CSQLManager.MakeParm(ref oDsComments, "REQUEST_ID", CEnumerator.DBManager.DataTypes.Integer, iRequestId.ToString(), CEnumerator.DBManager.DBOperators.assignment);
                        CSQLManager.MakeParm(ref oDsComments, "COMMENT_ID", CEnumerator.DBManager.DataTypes.Integer, iCommentCode.ToString(), CEnumerator.DBManager.DBOperators.assignment);
                        CSQLManager.MakeParm(ref oDsComments, "COMMENT_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)ChMessages.CommentTypes.GeneralComments).ToString(), CEnumerator.DBManager.DBOperators.assignment);
                        // The same ACCEPT_COMMENTS text is stored both as ACCEPTED_REMARKS in the
                        // update and as the comment body here.
                        CSQLManager.MakeParm(ref oDsComments, "COMMENT", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_CR_REQUESTS"].Rows[i]["ACCEPT_COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.assignment);
                        CSQLManager.MakeParm(ref oDsComments, "COMMENTED_BY", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.assignment);
                        CSQLManager.MakeParm(ref oDsComments, "COMMENTED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.DateTimeAsStr13, false), CEnumerator.DBManager.DBOperators.assignment);

                        // This overload builds the insert from the table name and the parameter
                        // set, without a numbered template.
                        oLstPreparedSQL.Add(CSQLManager.GetSQL("CR_REQUEST_COMMENTS", oDsComments));
                        #endregion
                    }

                    oDBManager = new CDBManager(ref moBaton);
                    // When INPUT_CR_REQUESTS has no rows, the list is empty, nothing is executed
                    // and the method returns FAILURE without adding a message.
                    if (oLstPreparedSQL.Count > 0 && oDBManager.ExecuteSQL(oLstPreparedSQL) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
            }
            catch (Exception oEX)
            {
                // The exception text is wrapped in a CR_ERROR message, and eReturnCode keeps
                // FAILURE.
                List<string> asMessages = new List<string>();
                asMessages.Add(oEX.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)ChMessages.MessageCodes.CR_ERROR, asMessages));
            }
            finally
            {
                // Runs on the early returns as well, so the diagnostic duration is always closed.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DurationEnd);
                oDiagnostics = null;
                oDBManager = null;
                oDsQuery = null;
                oLstPreparedSQL = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// When oDsMailDetails is null, the mail data is built from the database and returned
        /// through the ref parameter; otherwise the caller's data is used as given. With bSendMail
        /// false, nothing is sent and the caller only receives the framed data.
        /// sFilterConditionforMail is passed into the SQL templates as text.
        /// </summary>
        private CEnumerator.ReturnCode SendMail(int iCRId, CEnumerator.Mail.MailOperationList eMailOperationType, ref DataSet oDsMailDetails, bool bSendMail = true, string sFilterConditionforMail = "")
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            new CTools(ref moBaton);
            MailList oMailList = null;
            MailRequest oMailRequest = null;
            List<string> oLstPreparedSQL;
            DataSet oDsCRDetails = null;
            List<MailInternalUser> oMailInternalUser = new List<MailInternalUser>();
            int iChangeMode = -1;
            int iSubOperationId = -1;
            List<string> asMessages = null;
            List<string> asActivity = new List<string>();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DurationStart);
                oDBManager = new CDBManager(ref moBaton);

                if (oDsMailDetails == null)
                {
                    oLstPreparedSQL = new List<string>();

                    var oParmList = new List<string>();

                    oParmList.Add(iCRId.ToString());
                    oParmList.Add(CSQLManager.GetObjectTypeCode(CEnumerator.Objects.CHANGE_REQUEST, CEnumerator.Modules.PORTFOLIO_MANAGEMENT));
                    // Template 51 is given the CR id and the object type code of a change request.
                    // Its result is read later as Tables[0], and only the USER_ID column is used
                    // from it.
                    oLstPreparedSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, 51, oParmList));

                    // Operation value 142 is compared as a raw number. It selects template 50,
                    // which takes the filter directly; every other operation uses template 45 with
                    // an extra 0 parameter before the filter.
                    if ((int)eMailOperationType == 142)
                    {
                        var oParmList1 = new List<string>();
                        oParmList1.Add(iCRId.ToString());
                        oParmList1.Add(sFilterConditionforMail);
                        oLstPreparedSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, 50, oParmList1));
                    }
                    else
                    {
                        var oParmList4 = new List<string>();
                        oParmList4.Add(iCRId.ToString());
                        oParmList4.Add(0.ToString());
                        oParmList4.Add(sFilterConditionforMail);
                        oLstPreparedSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGE_MANAGEMENT, 45, oParmList4));
                    }
                    oDsCRDetails = oDBManager.GetData(oLstPreparedSQL, false);
                    // A null result or a result with no tables is reported as NO_CHANGEREQUESTS.
                    if (oDsCRDetails == null || oDsCRDetails.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)ChMessages.MessageCodes.NO_CHANGEREQUESTS));
                        return eReturnCode;
                    }

                    var ParmListToken = new DataSet();

                    CSQLManager.MakeParm(ref ParmListToken, "CR_ID", CEnumerator.DBManager.DataTypes.Integer, iCRId.ToString(), CEnumerator.DBManager.DBOperators.assignment);

                    // CR_MODE is read from CR_MST by CR_ID, and a failed lookup is reported with
                    // the same NO_CHANGEREQUESTS message. The mode later decides whether the
                    // intrusive sub-operation applies.
                    if (oDBManager.GetFieldValue<int>("CR_MST", "CR_MODE", ref iChangeMode, ParmListToken) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)ChMessages.MessageCodes.NO_CHANGEREQUESTS));
                        return eReturnCode;
                    }

                    // When Tables[0] has no rows, oMailRequest stays null, nothing is framed or
                    // sent, and the method still returns SUCCESS.
                    if (oDsCRDetails != null && oDsCRDetails.Tables.Count > 0 && oDsCRDetails.Tables[0].Rows.Count > 0)
                    {
                        //ROLL-UP EMAILS
                        if (oDsCRDetails.Tables.Count > 1 && oDsCRDetails.Tables[1].Rows.Count > 0)
                        {
                            if ((int)eMailOperationType == 142)
                            {
                                // Each row's OBJS is set to the comma-joined CR_OBJ_ID values of
                                // all rows with the same USER_ID. For example, user 7 with rows
                                // for ids 3 and 5 gets "3,5" on both rows.
                                oDsCRDetails.Tables[1].Select().ToList().ForEach(r =>
                                {
                                    r["OBJS"] = string.Join(",", oDsCRDetails.Tables[1].AsEnumerable().Where(row => row.Field<int>("USER_ID") == Convert.ToInt32(r["USER_ID"].ToString())).Select(row => row.Field<int>("CR_OBJ_ID").ToString()).ToArray());
                                });
                            }
                            else if (eMailOperationType == CEnumerator.Mail.MailOperationList.GrantAccess)
                            {
                                oDsCRDetails.Tables[1].Select().ToList().ForEach(r =>
                                {
                                    // For GrantAccess, only rows with the Assigned status count,
                                    // and the ids are de-duplicated. A user with no assigned rows
                                    // gets an empty OBJS and is skipped when the object sets are
                                    // collected.
                                    r["OBJS"] = string.Join(",", oDsCRDetails.Tables[1].AsEnumerable().Where(X => X.Field<int>("OBJECT_STATUS") == (int)ChMessages.ActivityAssignedStatus.Assigned && X.Field<int>("USER_ID") == Convert.ToInt32(r["USER_ID"].ToString())).Select(X => X.Field<int>("OBJECT_ID").ToString()).Distinct().ToList());
                                });
                            }
                            else
                            {
                                oDsCRDetails.Tables[1].Select().ToList().ForEach(r =>
                                {
                                    // Other operations join OBJECT_ID rather than CR_OBJ_ID,
                                    // without de-duplication.
                                    r["OBJS"] = string.Join(",", oDsCRDetails.Tables[1].AsEnumerable().Where(row => row.Field<int>("USER_ID") == Convert.ToInt32(r["USER_ID"].ToString())).Select(row => row.Field<int>("OBJECT_ID").ToString()).ToArray());
                                });
                            }
                            // One entry is kept per distinct object set, and each entry becomes
                            // one mail. For example, users 7 and 9 who both have "3,5" share a
                            // single mail.
                            asActivity = oDsCRDetails.Tables[1].AsEnumerable().Where(w => w.Field<string>("OBJS") != "").Select(r => r.Field<string>("OBJS")).Distinct().ToList();
                        }
                        #region Operation Type
                        // Intrusive mode overrides the operation-based choice. An operation that
                        // matches no case leaves iSubOperationId at -1.
                        if (iChangeMode == (int)CEnumerator.GRCMasterTypes.Intrusive)
                        {
                            iSubOperationId = (int)CEnumerator.Mail.MailSubOperationList.IntrusiveChg;
                        }
                        else
                        {
                            switch (eMailOperationType)
                            {
                                case CEnumerator.Mail.MailOperationList.GrantAccess:
                                    iSubOperationId = (int)CEnumerator.Mail.MailSubOperationList.Grant_Access;
                                    break;
                                case CEnumerator.Mail.MailOperationList.AcceptRequest:
                                    iSubOperationId = (int)CEnumerator.Mail.MailSubOperationList.AcceptRequest;
                                    break;
                                case CEnumerator.Mail.MailOperationList.ArchiveAccess:
                                    iSubOperationId = (int)CEnumerator.Mail.MailSubOperationList.ArchiveAccess;
                                    break;

                            }
                        }
                        #endregion

                        // asActivity starts as an empty list, so no mail request is built when
                        // Tables[1] is empty, even if Tables[0] lists recipients.
                        if (asActivity == null || asActivity.Count > 0)
                        {
                            oMailRequest = new MailRequest();
                            oMailRequest.mailList = new List<MailList>();
                            for (int i = 0; i < asActivity.Count; i++)
                            {
                                oMailList = new MailList();

                                // PROCESS_ID numbers the mails from 1 in the order of asActivity.
                                oMailList.PROCESS_ID = i + 1;
                                oMailList.mailHeader = new MailHeader();
                                oMailList.mailHeader.OBJECT_ID = new List<int>() { iCRId };
                                // The OBJS string is split back into integers. A non-numeric part
                                // makes Int32.Parse throw, which ends in the catch block.
                                oMailList.mailHeader.SUB_OBJECT_ID = asActivity[i].Split(',').Select(Int32.Parse).ToList();
                                oMailList.mailHeader.OPERATION_ID = (int)eMailOperationType;
                                oMailList.mailHeader.SUB_OPERATION_ID = iSubOperationId;
                                oMailList.mailHeader.EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtMailType.WithoutReference;
                                oMailList.mailHeader.CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.BodyWithoutHdrTemplate;
                                // Every Tables[0] user is added as a TO recipient of each mail.
                                // Distinct compares DataRow references, so it does not merge rows
                                // that carry the same USER_ID.
                                List<MailInternalUser> MailInternalUsers = oDsCRDetails.Tables[0].AsEnumerable().Distinct().Select(row => new MailInternalUser()
                                {
                                    USER_ID = row.Field<int>("USER_ID"),
                                    MAIL_MODE = (int)CEnumerator.Mail.EmailRecipientMode.TO
                                }).ToList();
                                oMailList.mailInternalUsers = new List<MailInternalUser>();
                                oMailList.mailInternalUsers.AddRange(MailInternalUsers);
                                //CR OBJECT SIDE PANEL OWNER

                                if (oDsCRDetails.Tables.Count > 1 && oDsCRDetails.Tables[1].Rows.Count > 0)
                                {
                                    // The Select filter adds the Tables[1] users whose OBJS equals
                                    // this mail's object set.
                                    var CRObjUsers = oDsCRDetails.Tables[1].Select("OBJS = '" + asActivity[i] + "'").AsEnumerable().Distinct().Select(row => new MailInternalUser()
                                    {
                                        USER_ID = row.Field<int>("USER_ID"),
                                        MAIL_MODE = (int)CEnumerator.Mail.EmailRecipientMode.TO
                                    }).ToList();
                                    oMailList.mailInternalUsers.AddRange(CRObjUsers);
                                }

                                oMailRequest.mailList.Add(oMailList);
                            }
                        }
                    }
                }
                // Framing happens only when the data was built here. If framing fails, the call
                // ends with FAILURE and oDsMailDetails holds whatever the framer left in it.
                if (oDsMailDetails == null && oMailRequest != null)
                {
                    CMail oMail = new CMail(ref moBaton);
                    oDsMailDetails = new DataSet();
                    if (oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) != CEnumerator.ReturnCode.SUCCESS) { return eReturnCode; }
                }

                // Sending requires bSendMail and at least one row in the first table of the mail
                // data.
                if (bSendMail && oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                {
                    CUtility oUtility = new CUtility(ref moBaton);
                    // The background mail object is given the baton returned by CopyBaton instead
                    // of moBaton.
                    CBaton oBatonCopy = oUtility.CopyBaton(moBaton);
                    var oMailThread = new CMail(ref oBatonCopy);
                    var odataSet = oDsMailDetails;

                    // The task is started and not awaited. The method therefore returns before the
                    // mail is sent, and a failed send does not change the return code.
                    Task.Factory.StartNew(() =>
                    {
                        oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.SendMail, ref odataSet, bFailureMailRequired: true, isFromThread: true);
                    });
                }

                // SUCCESS is also returned when no mail was built or sent.
                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception oEX)
            {
                asMessages = new List<string>();
                asMessages.Add(oEX.Message);
                // The exception text is reported as a CR_ERROR message, and the return stays
                // FAILURE.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGE_MANAGEMENT, (int)ChMessages.MessageCodes.CR_ERROR, asMessages));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DurationEnd);
                oDiagnostics = null;
                oDBManager = null;
                asMessages = null;
            }
            return eReturnCode;
        }
    }
}
