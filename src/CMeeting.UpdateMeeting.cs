/*
 * Applies a batch of edits to an existing meeting inside one database transaction, returns the
 * outcome as a CEnumerator.ReturnCode and records errors in moBaton.Messages. UpdateMeeting
 * validates the request, then turns the header and each child collection (deliverables, internal
 * users, attachments, external users, agendas) into one ordered list of SQL statements, choosing
 * what to queue for each item from its OPERATION_ID. Minutes go to ManageMinute while the
 * transaction is open, and a meeting-details email statement is appended last before the whole
 * list runs through CDBManager.ExecuteSQL. After a successful run it reads back the reference
 * number, updates number-generation status, logs the change, deletes the files of unlinked
 * attachments and commits. A failure after the transaction begins and before the commit ends in a
 * rollback, either in the main body or in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Net.Sockets;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using System.Web.Configuration;
using System.Net.Mail;
using Microsoft.Exchange.WebServices.Data;

using Wrench_DataContract;
using Wrench_DataContract.Meeting;

namespace PelvaNix
{
    /// <summary>
    /// Class for Meeting operations
    /// </summary>
    public partial class CMeeting
    {
        /// <summary>
        /// Method to Update Meeting
        /// </summary>
        /// <param name="oUpdateMeeting">Meeting Data Contract Object</param>
        /// <returns><see cref="CEnumerator.ReturnCode"/> indicating return status of the operation</returns>
        public CEnumerator.ReturnCode UpdateMeeting(Meeting oUpdateMeeting)
        {
            // Starts as failure and is set to Operation_Success only after ExecuteSQL succeeds or
            // on the else branch further down, so early returns and caught exceptions before that
            // point report failure.
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.Operation_Failed;
            // The diagnostics timer is started as the first step in try and stopped in finally, so
            // it is stopped on every exit path, including the early returns inside try.
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            // Tracks the open transaction: it holds Operation_Success from a successful BEGIN
            // until it is cleared just before commit or rollback, and the finally block rolls back
            // whenever it still holds that value.
            CEnumerator.ReturnCode TransState = default(CEnumerator.ReturnCode);
            CDocument objDoc = null;
            CDBManager objDb = null;
            CTools objTools = null;
            List<string> cMsgParms = null;

            // Statements accumulated in execution order; nothing is written until the whole list
            // is passed to ExecuteSQL near the end.
            List<string> oSQLS = null;
            // Argument list for the numbered statement templates fetched through
            // CSQLManager.GetSQL; a new list is created before each statement, so no arguments
            // carry over from one statement to the next.
            List<string> oSQLsParams = null;
            // Attachments to unlink, kept beyond the SQL batch because their files are deleted
            // only after ExecuteSQL succeeds.
            List<MeetingAttachment> oAttachmentsDelete = null;
            DataSet oParms = null;
            DataSet oDeleteFile = null;
            DataRow oRDeleteRow = null;
            DataSet oObjData = null;

            string sSetStatement = string.Empty;
            string sMeetingRefNo = "";
            // Result of MainObjectUpdationRequried; when false, validation and all header and
            // child-collection statements are skipped, and only minutes and the details email are
            // processed.
            bool bIsHeaderNeedsUpdation = true;
            int nMeetingStatus = -1;
            int nDocRevNo = -1;
            int nNewFileId = -1;

            List<MeetingExternalUser> lstExternalUsers = null;
            List<MeetingExternalUser> lstExtUsersToAdd = null;
            List<MeetingAgenda> lstMeetingAgenda = null;
            List<MeetingAgenda> lstMeetingAgendaToUpdate = null;
            List<MeetingAgenda> lstMeetingAgendaTimeToUpdate = null;
            List<MeetingUser> lstMeetingUsersTimeToUpdate = null;
            List<MeetingExternalUser> lstExtUsersTimeToUpdate = null;

            CUtility objUtility = null;

            try
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.__Timer__Start);

                objDb = new CDBManager(ref moBaton);
                objTools = new CTools(ref moBaton);

                // Only the request object is null-checked; meetingHeader must also be non-null,
                // because its MEETING_ID is read unconditionally below.
                if (oUpdateMeeting == null)
                {
                    // The MEETING module message numbered 2 is recorded as an error and failure is
                    // returned; no transaction has been opened yet, so nothing needs rolling back.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 2),
                         string.Empty,
                         -1,
                         -1,
                         "",
                         1,
                         null,
                         CEnumerator.MessageType.Error,
                         null,
                         CEnumerator.ReturnCode.Operation_Failed);

                    return returnCode;
                }

                bIsHeaderNeedsUpdation = MainObjectUpdationRequried(oUpdateMeeting);
                // Validation runs only when header work is needed, and a failed validation returns
                // before any transaction is opened; a minutes-only request never goes through
                // ValidateUpdateMeeting.
                if (bIsHeaderNeedsUpdation && (ValidateUpdateMeeting(oUpdateMeeting) == CEnumerator.ReturnCode.Operation_Failed))
                    return returnCode;

                // Every statement built below and the ManageMinute call come after this point. A
                // failed BEGIN returns at once with TransState holding Operation_Failed, so the
                // finally block does not try to roll back.
                TransState = objDb.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN_TRANSACTION);
                if (TransState == CEnumerator.ReturnCode.Operation_Failed)
                    return CEnumerator.ReturnCode.Operation_Failed;

                oObjData = new DataSet();
                // MakeParm appends a column, data type, value and operator to a parameter DataSet.
                // Here the set acts as the filter MEETING_ID = id for GetFieldValue; further down
                // the same kind of set supplies SET columns and new-row values.
                CSQLManager.MakeParm(ref oObjData, "MEETING_ID", CEnumerator.DBManager.DataTypes.Integer, oUpdateMeeting.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                objDb.GetFieldValue("MEETING_HEADER", "STATUS", ref nMeetingStatus, oObjData);

                oSQLS = new List<string>();
                // This block only queues statements. The order here (header, deliverables, users,
                // attachments, external users, agendas) is the order in which ExecuteSQL receives
                // them, and within each collection deletions are queued before additions.
                if (bIsHeaderNeedsUpdation)
                {
                    oParms = new DataSet();

                    // Only fields the caller supplied become SET columns, so omitted ones keep
                    // their stored values. MEETING_REF_NO is skipped when empty, but SUBJECT,
                    // ADDL_DETAILS and VENUE are skipped only when null: an empty SUBJECT is
                    // written as an empty value, while an empty MEETING_REF_NO leaves the column
                    // untouched.
                    if (!string.IsNullOrEmpty(oUpdateMeeting.meetingHeader.MEETING_REF_NO))
                        CSQLManager.MakeParm(ref oParms, "MEETING_REF_NO", CEnumerator.DBManager.DataTypes.String,
                            oUpdateMeeting.meetingHeader.MEETING_REF_NO.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oUpdateMeeting.meetingHeader.ORDER_ID.HasValue)
                        CSQLManager.MakeParm(ref oParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer,
                            oUpdateMeeting.meetingHeader.ORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oUpdateMeeting.meetingHeader.SUBJECT != null)
                        CSQLManager.MakeParm(ref oParms, "SUBJECT", CEnumerator.DBManager.DataTypes.String,
                            oUpdateMeeting.meetingHeader.SUBJECT, CEnumerator.DBManager.DBOperators.Equals);
                    if (oUpdateMeeting.meetingHeader.ADDL_DETAILS != null)
                        CSQLManager.MakeParm(ref oParms, "ADDL_DETAILS", CEnumerator.DBManager.DataTypes.String,
                            oUpdateMeeting.meetingHeader.ADDL_DETAILS, CEnumerator.DBManager.DBOperators.Equals);
                    if (oUpdateMeeting.meetingHeader.VENUE != null)
                        CSQLManager.MakeParm(ref oParms, "VENUE", CEnumerator.DBManager.DataTypes.String,
                            oUpdateMeeting.meetingHeader.VENUE, CEnumerator.DBManager.DBOperators.Equals);
                    // START_TIME is converted with the nullable's ToString and END_TIME with
                    // Convert.ToString; because HasValue was checked first, both produce the
                    // DateTime's own text.
                    if (oUpdateMeeting.meetingHeader.START_TIME.HasValue)
                        CSQLManager.MakeParm(ref oParms, "START_TIME", CEnumerator.DBManager.DataTypes.Date,
                            oUpdateMeeting.meetingHeader.START_TIME.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oUpdateMeeting.meetingHeader.END_TIME.HasValue)
                        CSQLManager.MakeParm(ref oParms, "END_TIME", CEnumerator.DBManager.DataTypes.Date,
                            Convert.ToString(oUpdateMeeting.meetingHeader.END_TIME), CEnumerator.DBManager.DBOperators.Equals);
                    if (oUpdateMeeting.meetingHeader.CLOSE_ON_ALL_ITEM_CLOSE.HasValue)
                        CSQLManager.MakeParm(ref oParms, "CLOSE_ON_ALL_ITEM_CLOSE", CEnumerator.DBManager.DataTypes.Integer,
                            oUpdateMeeting.meetingHeader.CLOSE_ON_ALL_ITEM_CLOSE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oUpdateMeeting.meetingHeader.MEETING_ACCESS_TYPE.HasValue)
                        CSQLManager.MakeParm(ref oParms, "MEETING_ACCESS_TYPE", CEnumerator.DBManager.DataTypes.Integer,
                            oUpdateMeeting.meetingHeader.MEETING_ACCESS_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oUpdateMeeting.meetingHeader.MEETING_TYPE_ID.HasValue)
                        CSQLManager.MakeParm(ref oParms, "MEETING_TYPE_ID", CEnumerator.DBManager.DataTypes.Integer,
                            oUpdateMeeting.meetingHeader.MEETING_TYPE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    // LAST_EDITED_ON and LAST_EDITED_BY are always added, so the header SET clause
                    // is never built from an empty set, and every header update stamps the time
                    // from objTools.GetDate at second accuracy and the logged-in user.
                    CSQLManager.MakeParm(ref oParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date,
                        objTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.NoFormatting),
                        CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String,
                        moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);

                    // GetSetStatement turns the parameter set into SET text and is also given the
                    // client's time zone from moBaton. The text becomes the first argument of the
                    // UPDATE_MEETING_HEADER template, and the meeting id is the second.
                    sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParms);

                    oSQLsParams = new List<string>();
                    oSQLsParams.Add(sSetStatement);
                    oSQLsParams.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString());
                    oSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)MEETING_SQLS.UPDATE_MEETING_HEADER, oSQLsParams));

                    if (oUpdateMeeting.meetingDeliverables != null)
                    {
                        // Deliverables are matched against CEnumerator.Action values, while the
                        // other collections below use CEnumerator.Operation. A deliverable whose
                        // OPERATION_ID is neither DELETE nor ADD queues nothing.
                        List<MeetingDeliverable> lstDeliverableDelete = oUpdateMeeting.meetingDeliverables.Where(x => x.OPERATION_ID == (int)CEnumerator.Action.DELETE).ToList();
                        // ToList returns a list even when nothing matches, so an empty selection
                        // just runs the loop zero times.
                        if (lstDeliverableDelete != null)
                        {
                            // Delete Meeting Deliverables
                            for (int item = 0; item < lstDeliverableDelete.Count(); item++)
                            {
                                oSQLsParams = new List<string>();
                                oSQLsParams.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString());
                                // A deliverable to delete is identified by meeting id, OBJECT_ID
                                // and OBJECT_TYPE together, passed in that order to the
                                // DELETE_MEETING_DELIVERABLES template.
                                oSQLsParams.Add(lstDeliverableDelete[item].OBJECT_ID.ToString());
                                oSQLsParams.Add(lstDeliverableDelete[item].OBJECT_TYPE.ToString());
                                oSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)MEETING_SQLS.DELETE_MEETING_DELIVERABLES, oSQLsParams));
                            }
                        }

                        List<MeetingDeliverable> lstDeliverableAdd = oUpdateMeeting.meetingDeliverables.Where(x => x.OPERATION_ID == (int)CEnumerator.Action.ADD).ToList();
                        if (lstDeliverableAdd != null && lstDeliverableAdd.Count > 0)
                        {
                            // One CUtility instance serves all added deliverables and is used only
                            // to look up each object's current revision.
                            objUtility = new CUtility(ref moBaton);
                            for (int item = 0; item < lstDeliverableAdd.Count; item++)
                            {
                                oParms = new DataSet();
                                CSQLManager.MakeParm(ref oParms, "MEETING_ID", CEnumerator.DBManager.DataTypes.Integer,
                                 oUpdateMeeting.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (lstDeliverableAdd[item].OBJECT_ID != null)
                                    CSQLManager.MakeParm(ref oParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer,
                                        lstDeliverableAdd[item].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (lstDeliverableAdd[item].OBJECT_TYPE != null)
                                    CSQLManager.MakeParm(ref oParms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer,
                                        lstDeliverableAdd[item].OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                // Reset before each lookup so that a revision from a previous item
                                // is not reused. When GetObjectRevision does not succeed,
                                // OBJECT_REV_NO is simply left out of the new row.
                                nDocRevNo = -1;
                                // OBJECT_TYPE is converted to int and cast to CEnumerator.Objects,
                                // and OBJECT_ID is converted to int. Convert.ToInt32 maps null to
                                // 0, so an item missing either value still reaches the lookup
                                // instead of throwing here.
                                if (objUtility.GetObjectRevision((CEnumerator.Objects)Convert.ToInt32(lstDeliverableAdd[item].OBJECT_TYPE), Convert.ToInt32(lstDeliverableAdd[item].OBJECT_ID), ref nDocRevNo) == CEnumerator.ReturnCode.Operation_Success)
                                {
                                    CSQLManager.MakeParm(ref oParms, "OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.Integer, Convert.ToString(nDocRevNo), CEnumerator.DBManager.DBOperators.Equals);
                                }
                                if (!string.IsNullOrEmpty(lstDeliverableAdd[item].REMARKS))
                                    CSQLManager.MakeParm(ref oParms, "REMARKS", CEnumerator.DBManager.DataTypes.String,
                                        Convert.ToString(lstDeliverableAdd[item].REMARKS), CEnumerator.DBManager.DBOperators.Equals);

                                // The GetSQL overload that takes a table name builds the statement
                                // for a new MEETING_DELIVERABLES row from the collected columns;
                                // optional columns that were skipped are absent from it.
                                oSQLS.Add(CSQLManager.GetSQL("MEETING_DELIVERABLES", oParms));
                            }
                        }
                    }

                    if (oUpdateMeeting.meetingUsers != null)
                    {
                        List<MeetingUser> lstUsersDelete = oUpdateMeeting.meetingUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.DELETE).ToList();

                        if (lstUsersDelete != null)
                        {
                            // Delete Meeting Users
                            for (int item = 0; item < lstUsersDelete.Count(); item++)
                            {
                                oSQLsParams = new List<string>();
                                oSQLsParams.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString());
                                // Users are deleted by meeting id, LOGIN_NAME and USER_TYPE, so
                                // only the row with the matching user type is targeted.
                                oSQLsParams.Add(lstUsersDelete[item].LOGIN_NAME.ToString());
                                oSQLsParams.Add(lstUsersDelete[item].USER_TYPE.ToString());
                                oSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)MEETING_SQLS.DELETE_MEETING_USERS, oSQLsParams));
                            }                            
                        }

                        List<MeetingUser> lstUsersAdd = oUpdateMeeting.meetingUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.ADD).ToList();
                        if (lstUsersAdd != null && lstUsersAdd.Count > 0)
                        {
                            // Add Meeting Users
                            for (int item = 0; item < lstUsersAdd.Count; item++)
                            {
                                oParms = new DataSet();
                                CSQLManager.MakeParm(ref oParms, "MEETING_ID", CEnumerator.DBManager.DataTypes.Integer,
                                    oUpdateMeeting.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (!string.IsNullOrEmpty(lstUsersAdd[item].LOGIN_NAME))
                                    CSQLManager.MakeParm(ref oParms, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String,
                                        lstUsersAdd[item].LOGIN_NAME.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (lstUsersAdd[item].USER_TYPE != null)
                                    CSQLManager.MakeParm(ref oParms, "USER_TYPE", CEnumerator.DBManager.DataTypes.Integer,
                                        lstUsersAdd[item].USER_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (!string.IsNullOrEmpty(lstUsersAdd[item].COMMENTS))
                                    CSQLManager.MakeParm(ref oParms, "COMMENTS", CEnumerator.DBManager.DataTypes.String,
                                        Convert.ToString(lstUsersAdd[item].COMMENTS), CEnumerator.DBManager.DBOperators.Equals);
                                if (lstUsersAdd[item].BOARD_ID != null)
                                    CSQLManager.MakeParm(ref oParms, "BOARD_ID", CEnumerator.DBManager.DataTypes.Integer,
                                        Convert.ToString(lstUsersAdd[item].BOARD_ID), CEnumerator.DBManager.DBOperators.Equals);
                                
                                // CREATED_ON and CREATED_BY come from objTools.GetDate at second
                                // accuracy and the current login name, not from values in the
                                // request.
                                CSQLManager.MakeParm(ref oParms, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date,
                                    objTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.NoFormatting),
                                    CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oParms, "CREATED_BY", CEnumerator.DBManager.DataTypes.String,
                                    moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);

                                //If the Meeting is created from Microsoft Add-in for Outlook, the invited users by default those having Approve/Reject/Request for Meeting Rights on the client
                                //will be approved, thus avoiding their approval through the application.
                                //Rest of the users will have Pending status. Skip Validation flag is set for meetings created from Outlook Meeting Add-in
                                if (oUpdateMeeting.meetingHeader.SKIP_VALIDATION != null)
                                {
                                    // STATUS depends on SKIP_VALIDATION. When it is 1, the user is
                                    // stored with STATUS 1 and ACKNOWLEDGE_ON set to now. When it
                                    // is 0 or any other non-null value, and also when it is null,
                                    // the user is stored with STATUS 0 and no acknowledgement
                                    // time.
                                    if (oUpdateMeeting.meetingHeader.SKIP_VALIDATION == 1)
                                    {
                                        CSQLManager.MakeParm(ref oParms, "STATUS", CEnumerator.DBManager.DataTypes.Integer, (1).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                        CSQLManager.MakeParm(ref oParms, "ACKNOWLEDGE_ON", CEnumerator.DBManager.DataTypes.Date,
                                    objTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.NoFormatting),
                                    CEnumerator.DBManager.DBOperators.Equals);
                                    }
                                    else
                                    {
                                        CSQLManager.MakeParm(ref oParms, "STATUS", CEnumerator.DBManager.DataTypes.Integer, (0).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    }
                                }
                                else
                                {
                                    CSQLManager.MakeParm(ref oParms, "STATUS", CEnumerator.DBManager.DataTypes.Integer, (0).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                }

                                oSQLS.Add(CSQLManager.GetSQL("MEETING_USERS", oParms));

                                // The user-added email statement is queued only when
                                // SKIP_VALIDATION is null, so users added while the flag holds any
                                // value get no such statement. When queued, it follows that user's
                                // insert in the batch.
                                if (oUpdateMeeting.meetingHeader.SKIP_VALIDATION == null)
                                {
                                    oSQLsParams = new List<string>();
                                    oSQLsParams.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString());
                                    oSQLsParams.Add(lstUsersAdd[item].LOGIN_NAME);
                                    oSQLsParams.Add(lstUsersAdd[item].USER_TYPE.ToString());
                                    oSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)MEETING_SQLS.SEND_MEETING_USER_ADDED_EMAIL, oSQLsParams));
                                }
                            }
                        }

                        // Get the updated meeting users in the transaction
                        lstMeetingUsersTimeToUpdate = new List<MeetingUser>();
                        // Users marked MEETING_USER_TIME_UPDATED are not inserted or deleted; only
                        // their calendar id and remarks can change.
                        lstMeetingUsersTimeToUpdate = oUpdateMeeting.meetingUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.MEETING_USER_TIME_UPDATED).ToList();

                        if (lstMeetingUsersTimeToUpdate != null && lstMeetingUsersTimeToUpdate.Count > 0)
                        {
                            //Update Meeting users calendar id and comments
                            for (int item = 0; item < lstMeetingUsersTimeToUpdate.Count; item++)
                            {
                                oParms = new DataSet();

                                // A non-empty OUTLOOK_CALENDAR_ID and a non-null REMARKS are
                                // written. An empty REMARKS string still counts, so remarks can be
                                // set to an empty value.
                                if (!string.IsNullOrEmpty(lstMeetingUsersTimeToUpdate[item].OUTLOOK_CALENDAR_ID))
                                    CSQLManager.MakeParm(ref oParms, "OUTLOOK_CALENDAR_ID", CEnumerator.DBManager.DataTypes.String,
                                        lstMeetingUsersTimeToUpdate[item].OUTLOOK_CALENDAR_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (lstMeetingUsersTimeToUpdate[item].REMARKS != null)
                                    CSQLManager.MakeParm(ref oParms, "REMARKS", CEnumerator.DBManager.DataTypes.String,
                                        lstMeetingUsersTimeToUpdate[item].REMARKS.ToString(), CEnumerator.DBManager.DBOperators.Equals);


                                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParms);
                                // When neither field is present the SET text is empty and no
                                // UPDATE_MEETING_USER_TIME statement is queued for that user. The
                                // row is targeted by meeting id and LOGIN_NAME only, without
                                // USER_TYPE.
                                if (!string.IsNullOrEmpty(sSetStatement))
                                {
                                    oSQLsParams = new List<string>();
                                    oSQLsParams.Add(sSetStatement);
                                    oSQLsParams.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString());
                                    oSQLsParams.Add(lstMeetingUsersTimeToUpdate[item].LOGIN_NAME.ToString());
                                    oSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)MEETING_SQLS.UPDATE_MEETING_USER_TIME, oSQLsParams));
                                }
                            }
                        }
                    }

                    //Manage Meeting Attachemnts
                    if (oUpdateMeeting.meetingAttachments != null)
                    {
                        oAttachmentsDelete = new List<MeetingAttachment>();
                        // Attachments are matched on CEnumerator.Operation.UNLINK for removal and
                        // LINK for addition; other OPERATION_ID values are ignored.
                        oAttachmentsDelete = oUpdateMeeting.meetingAttachments.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.UNLINK).ToList();

                        if (oAttachmentsDelete != null)
                        {
                            //Unlink Meeting Attachemnts
                            for (int item = 0; item < oAttachmentsDelete.Count(); item++)
                            {
                                oSQLsParams = new List<string>();
                                oSQLsParams.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString());
                                // Unlinking removes only the meeting-to-file link here; the file
                                // itself is deleted later, after the batch has executed.
                                oSQLsParams.Add(oAttachmentsDelete[item].FILE_ID.ToString());
                                oSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)MEETING_SQLS.DELETE_MEETING_ATTACHMENTS, oSQLsParams));
                            }
                        }

                        List<MeetingAttachment> oAttachmentToAdd = oUpdateMeeting.meetingAttachments.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.LINK).ToList();
                        if (oAttachmentToAdd != null && oAttachmentToAdd.Count > 0)
                        {
                            // ManageFile stores each linked file as a Meeting_Docs document and
                            // returns its new id through nNewFileId. This happens while statements
                            // are still being built, before ExecuteSQL runs.
                            objDoc = new CDocument(ref moBaton);
                            for (int item = 0; item < oAttachmentToAdd.Count; item++)
                            {
                                oParms = new DataSet();
                                // Reset for each item. The link row is queued only when ManageFile
                                // reports success, so a file that fails to store is left out and
                                // the update continues with the rest.
                                nNewFileId = -1;
                                //Store the Meeting Attachments 
                                if (objDoc.ManageFile(CEnumerator.Document.DocumentType.Meeting_Docs, oAttachmentToAdd[item].FILE_NAME,
                                             oAttachmentToAdd[item].FILE_URL, "", 0, ref nNewFileId) == CEnumerator.ReturnCode.Operation_Success)
                                {
                                    //Link with the Meeting
                                    oParms = new DataSet();
                                    CSQLManager.MakeParm(ref oParms, "MEETING_ID", CEnumerator.DBManager.DataTypes.Integer, oUpdateMeeting.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    // FILE_ID is the id ManageFile just returned, not an id sent
                                    // by the caller.
                                    CSQLManager.MakeParm(ref oParms, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, nNewFileId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    if (!string.IsNullOrEmpty(oAttachmentToAdd[item].REMARKS))
                                        CSQLManager.MakeParm(ref oParms, "REMARKS", CEnumerator.DBManager.DataTypes.String,
                                    oAttachmentToAdd[item].REMARKS.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    oSQLS.Add(CSQLManager.GetSQL("MEETING_ATTACHMENTS", oParms));
                                }
                            }
                        }
                    }

                    // Enumerable.All is used for its side effect: the lambda sets USER_TYPE to 1
                    // on every item in the caller's list and returns true, so every element is
                    // visited before the lists are filtered.
                    if (oUpdateMeeting.meetingExternalUsers != null)
                    {
                        //Delete external user
                        oUpdateMeeting.meetingExternalUsers.All(x => { x.USER_TYPE = 1; return true; });
                        lstExternalUsers = new List<MeetingExternalUser>();
                        lstExternalUsers = oUpdateMeeting.meetingExternalUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.DELETE).ToList();

                        if (lstExternalUsers != null)
                        {
                            //Delete Meeting External User
                            for (int item = 0; item < lstExternalUsers.Count(); item++)
                            {
                                oSQLsParams = new List<string>();
                                oSQLsParams.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString());
                                // External users are deleted by meeting id and EXTERNAL_EMAIL_ID.
                                oSQLsParams.Add(lstExternalUsers[item].EXTERNAL_EMAIL_ID.ToString());
                                oSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)MEETING_SQLS.DELETE_MEETING_USERS_EXTERNAL, oSQLsParams));
                            }
                        }
                        lstExtUsersToAdd = new List<MeetingExternalUser>();
                        lstExtUsersToAdd = oUpdateMeeting.meetingExternalUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.ADD).ToList();

                        if (lstExtUsersToAdd != null && lstExtUsersToAdd.Count > 0)
                        {
                            for (int item = 0; item < lstExtUsersToAdd.Count; item++)
                            {
                                oParms = new DataSet();
                                oParms = new DataSet();
                                // Each added external user requests one new MEETING_EXT_USER_ID
                                // from GetNextId while its statement is built; three added users
                                // mean three calls, in list order.
                                CSQLManager.MakeParm(ref oParms, "MEETING_EXT_USER_ID", CEnumerator.DBManager.DataTypes.Integer, GetNextId(CEnumerator.Meeting.Identifiers.MEETING_EXT_USER_ID, 1).ToString(),
                                 CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oParms, "MEETING_ID", CEnumerator.DBManager.DataTypes.Integer,
                                 oUpdateMeeting.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (!string.IsNullOrEmpty(lstExtUsersToAdd[item].EXTERNAL_EMAIL_ID))
                                    CSQLManager.MakeParm(ref oParms, "EXTERNAL_EMAIL_ID", CEnumerator.DBManager.DataTypes.String,
                                        lstExtUsersToAdd[item].EXTERNAL_EMAIL_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                // USER_TYPE is written as 1 whatever the item held, the same value
                                // assigned to every item above.
                                CSQLManager.MakeParm(ref oParms, "USER_TYPE", CEnumerator.DBManager.DataTypes.Integer,
                                 (1).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oParms, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date,
                                     objTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.NoFormatting),
                                     CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oParms, "CREATED_BY", CEnumerator.DBManager.DataTypes.String,
                                    moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);

                                oSQLS.Add(CSQLManager.GetSQL("MEETING_EXT_USERS", oParms));
                            }
                        }

                        // Get the list of External Users whose meeting time is changed in the transaction
                        lstExtUsersTimeToUpdate = new List<MeetingExternalUser>();
                        // External users marked MEETING_USER_TIME_UPDATED only have their calendar
                        // id and remarks changed, under the same field rules as internal users.
                        lstExtUsersTimeToUpdate = oUpdateMeeting.meetingExternalUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.MEETING_USER_TIME_UPDATED).ToList();

                        if (lstExtUsersTimeToUpdate != null)
                        {
                            //Update the ext User meeting calendar id
                            for (int item = 0; item < lstExtUsersTimeToUpdate.Count(); item++)
                            {
                                oParms = new DataSet();
                                if (!string.IsNullOrEmpty(lstExtUsersTimeToUpdate[item].OUTLOOK_CALENDAR_ID))
                                    CSQLManager.MakeParm(ref oParms, "OUTLOOK_CALENDAR_ID", CEnumerator.DBManager.DataTypes.String,
                                        lstExtUsersTimeToUpdate[item].OUTLOOK_CALENDAR_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (lstExtUsersTimeToUpdate[item].REMARKS != null)
                                    CSQLManager.MakeParm(ref oParms, "REMARKS", CEnumerator.DBManager.DataTypes.String,
                                        lstExtUsersTimeToUpdate[item].REMARKS.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                // The UPDATE_MEETING_USER_EXTERNAL_TIME statement is queued only
                                // when the SET text is non-empty, and it targets the row by
                                // meeting id and EXTERNAL_EMAIL_ID.
                                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParms);

                                if (!string.IsNullOrEmpty(sSetStatement))
                                {
                                    sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParms);
                                    oSQLsParams = new List<string>();
                                    oSQLsParams.Add(sSetStatement);
                                    oSQLsParams.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString());
                                    oSQLsParams.Add(lstExtUsersTimeToUpdate[item].EXTERNAL_EMAIL_ID.ToString());
                                    oSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)MEETING_SQLS.UPDATE_MEETING_USER_EXTERNAL_TIME, oSQLsParams));
                                }
                            }
                        }
                    }

                    if (oUpdateMeeting.meetingAgendas != null)
                    {
                        //Delete Meeting Agenda
                        lstMeetingAgenda = new List<MeetingAgenda>();
                        // Agenda items are processed in three groups by OPERATION_ID:
                        // MEETING_AGENDA_DELETED, MEETING_AGENDA_UPDATED and
                        // MEETING_AGENDA_TIME_UPDATED.
                        lstMeetingAgenda = oUpdateMeeting.meetingAgendas.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.MEETING_AGENDA_DELETED).ToList();

                        if (lstMeetingAgenda != null)
                        {
                            for (int item = 0; item < lstMeetingAgenda.Count(); item++)
                            {
                                oSQLsParams = new List<string>();
                                // Agenda rows are deleted by AGENDA_ID alone; the meeting id is
                                // not passed to DELETE_MEETING_AGENDA.
                                oSQLsParams.Add(lstMeetingAgenda[item].AGENDA_ID.ToString());

                                oSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)MEETING_SQLS.DELETE_MEETING_AGENDA, oSQLsParams));
                            }
                        }

                        //Update Meeting Agenda
                        lstMeetingAgendaToUpdate = new List<MeetingAgenda>();
                        lstMeetingAgendaToUpdate = oUpdateMeeting.meetingAgendas.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.MEETING_AGENDA_UPDATED).ToList();

                        if (lstMeetingAgendaToUpdate != null)
                        {
                            for (int item = 0; item < lstMeetingAgendaToUpdate.Count(); item++)
                            {
                                oParms = new DataSet();

                                // DESCRIPTION is written only when non-empty and SL_NO only when
                                // non-null, so an agenda update cannot set an empty description.
                                if (!string.IsNullOrEmpty(lstMeetingAgendaToUpdate[item].DESCRIPTION))
                                    CSQLManager.MakeParm(ref oParms, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String,
                                        lstMeetingAgendaToUpdate[item].DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (lstMeetingAgendaToUpdate[item].SL_NO != null)
                                    CSQLManager.MakeParm(ref oParms, "SL_NO", CEnumerator.DBManager.DataTypes.String,
                                        lstMeetingAgendaToUpdate[item].SL_NO.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                // The update is queued only when at least one column was added; an
                                // item with neither a description nor a serial number is skipped.
                                // The row is targeted by AGENDA_ID alone.
                                if (oParms != null && oParms.Tables.Count > 0 && oParms.Tables[0].Rows.Count > 0)
                                {
                                    sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParms);
                                    oSQLsParams = new List<string>();
                                    oSQLsParams.Add(sSetStatement);
                                    oSQLsParams.Add(lstMeetingAgendaToUpdate[item].AGENDA_ID.ToString());

                                    oSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)MEETING_SQLS.UPDATE_MEETING_AGENDA, oSQLsParams));
                                }
                            }
                        }

                        //Add Meeting Agenda
                        lstMeetingAgendaTimeToUpdate = new List<MeetingAgenda>();
                        // Items marked MEETING_AGENDA_TIME_UPDATED are inserted as new
                        // MEETING_AGENDA rows, each with a fresh AGENDA_ID from GetNextId, not
                        // applied as updates to existing rows.
                        lstMeetingAgendaTimeToUpdate = oUpdateMeeting.meetingAgendas.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.MEETING_AGENDA_TIME_UPDATED).ToList();

                        if (lstMeetingAgendaTimeToUpdate != null)
                        {
                            for (int item = 0; item < lstMeetingAgendaTimeToUpdate.Count(); item++)
                            {
                                oParms = new DataSet();
                                CSQLManager.MakeParm(ref oParms, "AGENDA_ID", CEnumerator.DBManager.DataTypes.Integer, GetNextId(CEnumerator.Meeting.Identifiers.MEETING_AGENDA_ID, 1).ToString(),
                                 CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oParms, "MEETING_ID", CEnumerator.DBManager.DataTypes.Integer,
                                 oUpdateMeeting.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                // DESCRIPTION and SL_NO are added unconditionally here, unlike in
                                // the update branch. SL_NO is dereferenced with ToString, so it
                                // must be non-null for these items.
                                CSQLManager.MakeParm(ref oParms, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String,
                                    lstMeetingAgendaTimeToUpdate[item].DESCRIPTION, CEnumerator.DBManager.DBOperators.Equals);
                                CSQLManager.MakeParm(ref oParms, "SL_NO", CEnumerator.DBManager.DataTypes.String,
                                  lstMeetingAgendaTimeToUpdate[item].SL_NO.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                                oSQLS.Add(CSQLManager.GetSQL("MEETING_AGENDA", oParms));
                            }
                        }
                    }
                }

                // Minutes are handled whether or not header work was requested, inside the open
                // transaction and before the SQL batch runs. If ManageMinute fails, the method
                // returns failure, the finally block rolls back and the queued statements never
                // run.
                if (oUpdateMeeting.minutes != null && oUpdateMeeting.minutes.Count() > 0)
                {
                    // Manage minute
                    if (ManageMinute(oUpdateMeeting) != CEnumerator.ReturnCode.Operation_Success)
                        return returnCode;
                }

                // The SEND_MEETING_DETAILS_EMAIL statement is appended on every path that reaches
                // this point, after all other statements, so it is the last one in the batch.
                oSQLsParams = new List<string>();
                oSQLsParams.Add(oUpdateMeeting.meetingHeader.MEETING_ID.ToString());
                oSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)MEETING_SQLS.SEND_MEETING_DETAILS_EMAIL, oSQLsParams));

                if (oSQLS.Count > 0)
                {
                    // The whole list goes to ExecuteSQL in one call. If that call does not return
                    // Operation_Success, returnCode stays failure and control falls through to the
                    // rollback branch below.
                    if (objDb.ExecuteSQL(oSQLS) == CEnumerator.ReturnCode.Operation_Success)
                    {
                        oParms = new DataSet();
                        CSQLManager.MakeParm(ref oParms, "MEETING_ID", CEnumerator.DBManager.DataTypes.Integer,
                                   oUpdateMeeting.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // The reference number is read back from MEETING_HEADER after execution
                        // instead of being taken from the request, so the log text and the
                        // number-generation call use the stored value even when the request left
                        // MEETING_REF_NO empty.
                        objDb.GetFieldValue("MEETING_HEADER", "MEETING_REF_NO", ref sMeetingRefNo, oParms);

                        returnCode = CEnumerator.ReturnCode.Operation_Success;
                        CNumberGenerator objNum = new CNumberGenerator(ref moBaton);
                        // The number generator receives the stored reference number and the
                        // meeting id; its return value is not examined, so this call does not
                        // change returnCode.
                        objNum.UpdateNumberGenerationStatus(sMeetingRefNo, 9, Convert.ToInt32(oUpdateMeeting.meetingHeader.MEETING_ID), false);

                        // Log the Update operations
                        LogOperation(CEnumerator.Meeting.Operations.__UpdateMeeting__, Convert.ToInt32(oUpdateMeeting.meetingHeader.MEETING_ID),
                            "Meeting '" + sMeetingRefNo + "' has been updated.");

                        // Delete the Meeting Attachemnts
                        objDoc = new CDocument(ref moBaton);
                        // Files are deleted only after the batch has succeeded and before the
                        // commit below. Each file gets its own DataSet from GetSchemaDeleteFile
                        // with one INPUT_MAIN row and a PROCESS_ID counted from 1, so the third
                        // unlinked file gets PROCESS_ID 3.
                        if (oAttachmentsDelete != null)
                        {
                            for (int item = 0; item < oAttachmentsDelete.Count; item++)
                            {
                                oDeleteFile = new DataSet();
                                oDeleteFile = objDoc.GetSchemaDeleteFile();
                                oRDeleteRow = null;
                                oRDeleteRow = oDeleteFile.Tables["INPUT_MAIN"].NewRow();
                                oRDeleteRow["PROCESS_ID"] = item + 1;
                                oRDeleteRow["FILE_ID"] = oAttachmentsDelete[item].FILE_ID.ToString();
                                oDeleteFile.Tables["INPUT_MAIN"].Rows.Add(oRDeleteRow);
                                // AcceptChanges marks the new row as unchanged before the DataSet
                                // is passed to DeleteFile.
                                oDeleteFile.AcceptChanges();
                                objDoc.DeleteFile(oDeleteFile, false);
                            }
                        }
                    }
                }
                else if (!bIsHeaderNeedsUpdation)
                {
                    // Reached only when oSQLS is empty; with no header work requested, that case
                    // counts as success.
                    returnCode = CEnumerator.ReturnCode.Operation_Success;
                }

                // returnCode decides the outcome: success commits and anything else rolls back
                // here. Both branches first clear TransState to the enum default, and the finally
                // block acts only while it equals Operation_Success.
                if (returnCode == CEnumerator.ReturnCode.Operation_Success)
                {
                    //Commit the Transaction
                    if (TransState == CEnumerator.ReturnCode.Operation_Success)
                    {
                        TransState = default(CEnumerator.ReturnCode);
                        // A failed commit is logged through TransactionErrorLogger and reported as
                        // Operation_Failed, even though the statements had already executed.
                        if (objDb.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT_TRANSACTION) != CEnumerator.ReturnCode.Operation_Success)
                        {
                            objTools.TransactionErrorLogger("Method Name : UpdateMeeting" + "\t" + " Transaction Commit Failed", null);
                            return CEnumerator.ReturnCode.Operation_Failed;
                        }
                    }
                }
                else if (TransState == CEnumerator.ReturnCode.Operation_Success)
                {
                    TransState = default(CEnumerator.ReturnCode);
                    // This rollback covers a failed ExecuteSQL. If the rollback itself fails, it
                    // is logged and failure is returned.
                    if (objDb.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK_TRANSACTION) != CEnumerator.ReturnCode.Operation_Success)
                    {
                        objTools.TransactionErrorLogger("Method Name : UpdateMeeting" + "\t" + " Transaction Rollback Failed", null);
                        return CEnumerator.ReturnCode.Operation_Failed;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the body becomes the MEETING module's CATCH message, carrying
                // ex.Message, and is added to moBaton.Messages as an error. It is not rethrown,
                // and the method returns whatever returnCode held at that moment.
                cMsgParms = new List<string>();
                cMsgParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)MEETING_MSGS.CATCH, cMsgParms),
                        "",
                        -1,
                        -1,
                        "",
                        1,
                        null,
                        CEnumerator.MessageType.Error,
                        null,
                        CEnumerator.ReturnCode.Operation_Failed);
            }
            finally
            {
                //Rolback the Transaction which has began already
                if (TransState == CEnumerator.ReturnCode.Operation_Success)
                {
                    // TransState still holds Operation_Success only when the transaction was begun
                    // and neither the commit nor the rollback branch cleared it, as after an
                    // exception or a failed ManageMinute. A failed rollback here is logged but
                    // does not change the returned value.
                    if (objDb.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK_TRANSACTION) != CEnumerator.ReturnCode.Operation_Success)
                    {
                        objTools.TransactionErrorLogger("Method Name : UpdateMeeting" + "\t" + " Transaction Rollback Failed", null);
                    }
                }

                // Stops the timer started at the top of try. The null assignments that follow only
                // drop local references.
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.__Timer__Stop);
                objDiag = null;
                objDb = null;
                oSQLS = null;
                oSQLsParams = null;
                oAttachmentsDelete = null;
                objDoc = null;
                oParms = null;
                oDeleteFile = null;
                oRDeleteRow = null;
                oObjData = null;
                lstExternalUsers = null;
                lstExtUsersToAdd = null;
                lstMeetingAgenda = null;
                lstMeetingAgendaToUpdate = null;
                lstMeetingAgendaTimeToUpdate = null;
                lstMeetingUsersTimeToUpdate = null;
                lstExtUsersTimeToUpdate = null;
            }
            return returnCode;
        }
    }
}
