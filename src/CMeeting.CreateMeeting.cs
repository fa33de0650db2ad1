/*
 * Creates a meeting by gathering, in one list, an SQL statement for the meeting header and one for
 * each deliverable, internal user, external user, attachment and agenda row, then running the
 * whole list through oDBManager.ExecuteSQL. Each row's column values are collected in a fresh
 * DataSet with CSQLManager.MakeParm, and CSQLManager.GetSQL then turns that DataSet and a table
 * name into a statement. Every row is keyed by one meeting id, taken from GetNextId before any
 * statement is built. Helpers share the session baton moBaton by reference, and errors are
 * reported through moBaton.Messages. The method returns Successful only when the batch runs
 * without error, and only then does it log the operation, write the new id back into the input
 * header and update the reference-number status.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;

using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Meeting;
using Wrench_SQLBank;
using Wrench_SQLBank.Meeting;


namespace PelvaNix
{
    public partial class CMeeting
    {
        #region CreateMeeting

        public CEnumerator.ReturnCode CreateMeeting(Wrench_DataContract.Meeting.Meeting oCreateMeeting)
        {
            // Starts as Failed so that every early return and every caught exception reports
            // failure; only a successful batch run sets Successful.
            CEnumerator.ReturnCode lReturnCode = CEnumerator.ReturnCode.Failed;
            // The diagnostics object is started inside the try block and ended in the finally
            // block. That end call also runs on the early returns after validation.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<String> loMessageArguments = null;

            int lnMeetingId;
            DataSet loDataSet;
            List<string> loSqlStatements = null;

            CDocument loDocument = null;
            int lnFileId = -1;
            int lnObjectRevNo = -1;
            CTools oTools = null;
            CUtility utilities = null;

            try
            {
                // Marks the start of this operation for diagnostics; the matching End trigger is
                // in the finally block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                #region Validation
                // A null request adds message 2 of the meeting module to the baton and returns
                // Failed before any id is taken or any SQL is built.
                if (oCreateMeeting == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MeetingManagement, 2, null), "", -1, -1, "");
                    return lReturnCode;
                }

                // Returns Failed when ValidateCreateMeeting rejects the request; no message is
                // added at this point, and nothing has been allocated or written yet.
                if (ValidateCreateMeeting(oCreateMeeting) == CEnumerator.ReturnCode.Failed)
                {
                    return lReturnCode;
                }

                #region Header - Table
                // The meeting id is allocated before any statement is built because every child
                // row below uses this same value as its MEETING_ID.
                lnMeetingId = GetNextId(CEnumerator.Meeting.Identifiers.MeetingId, 1);
                loSqlStatements = new List<string>();
                // Collects the header columns; each MakeParm call adds one column name, data type,
                // text value and operator to the DataSet passed by reference.
                loDataSet = new DataSet();
                CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.MEETING_ID, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(lnMeetingId), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.MEETING_REF_NO, CEnumerator.DBManager.DataTypes.StringType, Convert.ToString(oCreateMeeting.meetingHeader.MEETING_REF_NO), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.SUBJECT, CEnumerator.DBManager.DataTypes.StringType, Convert.ToString(oCreateMeeting.meetingHeader.SUBJECT), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.START_TIME, CEnumerator.DBManager.DataTypes.DateType, Convert.ToString(oCreateMeeting.meetingHeader.START_TIME), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.END_TIME, CEnumerator.DBManager.DataTypes.DateType, Convert.ToString(oCreateMeeting.meetingHeader.END_TIME), CEnumerator.DBManager.DBOperators.EqualTo);

                // Optional columns are only added when a value is present. A column that is left
                // out is simply missing from the DataSet that GetSQL receives.
                if (oCreateMeeting.meetingHeader.ORDER_ID != null)
                    CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.ORDER_ID, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(oCreateMeeting.meetingHeader.ORDER_ID), CEnumerator.DBManager.DBOperators.EqualTo);

                if (!String.IsNullOrEmpty(oCreateMeeting.meetingHeader.ADDL_DETAILS))
                    CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.ADDL_DETAILS, CEnumerator.DBManager.DataTypes.StringType, Convert.ToString(oCreateMeeting.meetingHeader.ADDL_DETAILS), CEnumerator.DBManager.DBOperators.EqualTo);

                // A new meeting always gets the New status, whatever the request carries.
                CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.STATUS, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString((int)CEnumerator.Meeting.Statuses.New), CEnumerator.DBManager.DBOperators.EqualTo);

                if (!String.IsNullOrEmpty(oCreateMeeting.meetingHeader.VENUE))
                    CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.VENUE, CEnumerator.DBManager.DataTypes.StringType, Convert.ToString(oCreateMeeting.meetingHeader.VENUE), CEnumerator.DBManager.DBOperators.EqualTo);

                // When the request leaves CLOSE_ON_ALL_ITEM_CLOSE unset, the column is still
                // written, with the value "1".
                if (oCreateMeeting.meetingHeader.CLOSE_ON_ALL_ITEM_CLOSE != null)
                    CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.CLOSE_ON_ALL_ITEM_CLOSE, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(oCreateMeeting.meetingHeader.CLOSE_ON_ALL_ITEM_CLOSE), CEnumerator.DBManager.DBOperators.EqualTo);
                else
                    CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.CLOSE_ON_ALL_ITEM_CLOSE, CEnumerator.DBManager.DataTypes.NumberType, "1", CEnumerator.DBManager.DBOperators.EqualTo);

                if (oCreateMeeting.meetingHeader.MEETING_ACCESS_TYPE != null)
                    CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.MEETING_ACCESS_TYPE, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(oCreateMeeting.meetingHeader.MEETING_ACCESS_TYPE), CEnumerator.DBManager.DBOperators.EqualTo);

                // Int32.MinValue is treated the same as null here, so a meeting type id set to
                // that value is left out of the header.
                if (oCreateMeeting.meetingHeader.MEETING_TYPE_ID != null && oCreateMeeting.meetingHeader.MEETING_TYPE_ID != Int32.MinValue)
                    CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.MEETING_TYPE_ID, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(oCreateMeeting.meetingHeader.MEETING_TYPE_ID), CEnumerator.DBManager.DBOperators.EqualTo);

                // The created and last-edited stamps both use the current login from the baton and
                // a time from oTools.GetDate to the second. GetDate is called separately for each
                // column.
                CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.CREATED_ON, CEnumerator.DBManager.DataTypes.DateType, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.CREATED_BY, CEnumerator.DBManager.DataTypes.StringType, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.LAST_EDITED_ON, CEnumerator.DBManager.DataTypes.DateType, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.Meeting.LAST_EDITED_BY, CEnumerator.DBManager.DataTypes.StringType, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                
                // The header statement is always the first entry in the batch, ahead of all child
                // rows.
                loSqlStatements.Add(CSQLManager.GetSQL("MEETING_HEADER", loDataSet));
                #endregion

                #region MeetingDeliverable Table
                // The utility helper is created only when there are deliverables, since it is used
                // only for the revision lookup inside this loop.
                if ((oCreateMeeting.meetingDeliverables != null) && (oCreateMeeting.meetingDeliverables.Count > 0))
                {
                    utilities = new CUtility(ref moBaton);
                    for (int i = 0; i < oCreateMeeting.meetingDeliverables.Count; i++)
                    {
                        // A new DataSet for each row keeps columns from the previous row out of
                        // this row's statement.
                        loDataSet = new DataSet();
                        CSQLManager.MakeParm(ref loDataSet, MeetingDeliverables.MEETING_ID, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(lnMeetingId), CEnumerator.DBManager.DBOperators.EqualTo);

                        if (oCreateMeeting.meetingDeliverables[i].OBJECT_ID != null)
                            CSQLManager.MakeParm(ref loDataSet, MeetingDeliverables.OBJECT_ID, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(oCreateMeeting.meetingDeliverables[i].OBJECT_ID), CEnumerator.DBManager.DBOperators.EqualTo);

                        if (oCreateMeeting.meetingDeliverables[i].OBJECT_TYPE != null)
                            CSQLManager.MakeParm(ref loDataSet, MeetingDeliverables.OBJECT_TYPE, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(oCreateMeeting.meetingDeliverables[i].OBJECT_TYPE), CEnumerator.DBManager.DBOperators.EqualTo);

                        // Reset before each lookup so that one deliverable's revision number
                        // cannot carry over to the next. OBJECT_REV_NO is added only when
                        // GetObjectRevision reports success.
                        lnObjectRevNo = -1;
                        // Looks up the current revision number of the linked object from its type
                        // and id; if the lookup does not succeed, the deliverable row is written
                        // without a revision column.
                        if (utilities.GetObjectRevision((CEnumerator.Objects)Convert.ToInt32(oCreateMeeting.meetingDeliverables[i].OBJECT_TYPE), Convert.ToInt32(oCreateMeeting.meetingDeliverables[i].OBJECT_ID), ref lnObjectRevNo) == CEnumerator.ReturnCode.Successful)
                            CSQLManager.MakeParm(ref loDataSet, MeetingDeliverables.OBJECT_REV_NO, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(lnObjectRevNo), CEnumerator.DBManager.DBOperators.EqualTo);

                        if (!String.IsNullOrEmpty(oCreateMeeting.meetingDeliverables[i].REMARKS))
                            CSQLManager.MakeParm(ref loDataSet, MeetingDeliverables.REMARKS, CEnumerator.DBManager.DataTypes.StringType, Convert.ToString(oCreateMeeting.meetingDeliverables[i].REMARKS), CEnumerator.DBManager.DBOperators.EqualTo);

                        loSqlStatements.Add(CSQLManager.GetSQL("MEETING_DELIVERABLES", loDataSet));
                    }
                }
                #endregion

                #region MeetingUser Table
                // When meetingUsers is null, this whole block is skipped, so no user rows are
                // written, including the automatic organizer row.
                if (oCreateMeeting.meetingUsers != null)
                {
                    if (oCreateMeeting.meetingUsers.Count > 0)
                    {
                        for (int i = 0; i < oCreateMeeting.meetingUsers.Count; i++)
                        {
                            loDataSet = new DataSet();
                            CSQLManager.MakeParm(ref loDataSet, MeetingUsers.MEETING_ID, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(lnMeetingId), CEnumerator.DBManager.DBOperators.EqualTo);
                            // LOGIN_NAME, USER_TYPE, COMMENTS and BOARD_ID are each added only
                            // when present in the request.
                            if (!String.IsNullOrEmpty(oCreateMeeting.meetingUsers[i].LOGIN_NAME))
                                CSQLManager.MakeParm(ref loDataSet, MeetingUsers.LOGIN_NAME, CEnumerator.DBManager.DataTypes.StringType, Convert.ToString(oCreateMeeting.meetingUsers[i].LOGIN_NAME), CEnumerator.DBManager.DBOperators.EqualTo);

                            if (oCreateMeeting.meetingUsers[i].USER_TYPE != null)
                                CSQLManager.MakeParm(ref loDataSet, MeetingUsers.USER_TYPE, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(oCreateMeeting.meetingUsers[i].USER_TYPE), CEnumerator.DBManager.DBOperators.EqualTo);

                            if (!String.IsNullOrEmpty(oCreateMeeting.meetingUsers[i].COMMENTS))
                                CSQLManager.MakeParm(ref loDataSet, MeetingUsers.COMMENTS, CEnumerator.DBManager.DataTypes.StringType, Convert.ToString(oCreateMeeting.meetingUsers[i].COMMENTS), CEnumerator.DBManager.DBOperators.EqualTo);

                            if (oCreateMeeting.meetingUsers[i].BOARD_ID != null)
                                CSQLManager.MakeParm(ref loDataSet, MeetingUsers.BOARD_ID, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(oCreateMeeting.meetingUsers[i].BOARD_ID), CEnumerator.DBManager.DBOperators.EqualTo);

                            CSQLManager.MakeParm(ref loDataSet, MeetingUsers.CREATED_ON, CEnumerator.DBManager.DataTypes.DateType, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref loDataSet, MeetingUsers.CREATED_BY, CEnumerator.DBManager.DataTypes.StringType, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                            // Compares case-insensitively with the current login. Example: if the
                            // session user is jsmith and the list contains JSmith as Organizer,
                            // that row gets Accepted and an acknowledge time. Every other user row
                            // gets Unattended and no acknowledge time.
                            if (oCreateMeeting.meetingUsers[i].LOGIN_NAME.ToUpper() == moBaton.msLoginName.ToUpper() && oCreateMeeting.meetingUsers[i].USER_TYPE == (int)CEnumerator.Meeting.MeetingUser.Organizer)
                            {
                                CSQLManager.MakeParm(ref loDataSet, MeetingUsers.STATUS, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString((int)CEnumerator.Meeting.MeetingUserInvitationStatus.Accepted), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref loDataSet, MeetingUsers.ACKNOWLEDGE_ON, CEnumerator.DBManager.DataTypes.DateType, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.EqualTo);
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref loDataSet, MeetingUsers.STATUS, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString((int)CEnumerator.Meeting.MeetingUserInvitationStatus.Unattended), CEnumerator.DBManager.DBOperators.EqualTo);
                            }
                            loSqlStatements.Add(CSQLManager.GetSQL("MEETING_USERS", loDataSet));
                        }
                    }

                    // Adds an organizer row for the current login when no listed user matches both
                    // that login (case-insensitively) and the Organizer type. This includes an
                    // empty list. Example: a list that holds jsmith only as Participant gets its
                    // participant row plus this extra Accepted organizer row for jsmith.
                    if (oCreateMeeting.meetingUsers.FirstOrDefault<MeetingUser>(y => y.LOGIN_NAME.ToLower() == moBaton.msLoginName.ToLower() && y.USER_TYPE == (int)CEnumerator.Meeting.MeetingUser.Organizer) == null)
                    {
                        // The automatic organizer row has no comments or board id and is stamped
                        // as acknowledged at creation time.
                        loDataSet = new DataSet();
                        CSQLManager.MakeParm(ref loDataSet, MeetingUsers.MEETING_ID, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(lnMeetingId), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref loDataSet, MeetingUsers.LOGIN_NAME, CEnumerator.DBManager.DataTypes.StringType, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref loDataSet, MeetingUsers.USER_TYPE, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString((int)CEnumerator.Meeting.MeetingUser.Organizer), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref loDataSet, MeetingUsers.STATUS, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString((int)CEnumerator.Meeting.MeetingUserInvitationStatus.Accepted), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref loDataSet, MeetingUsers.CREATED_ON, CEnumerator.DBManager.DataTypes.DateType, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref loDataSet, MeetingUsers.CREATED_BY, CEnumerator.DBManager.DataTypes.StringType, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref loDataSet, MeetingUsers.ACKNOWLEDGE_ON, CEnumerator.DBManager.DataTypes.DateType, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.EqualTo);

                        loSqlStatements.Add(CSQLManager.GetSQL("MEETING_USERS", loDataSet));
                    }

                }
                #endregion

                #region MeetingExternalUser Table
                // External users are stored in their own table, and each one gets its own id from
                // GetNextId.
                if (oCreateMeeting.meetingExternalUsers != null)
                {
                    if (oCreateMeeting.meetingExternalUsers.Count > 0)
                    {
                        for (int i = 0; i < oCreateMeeting.meetingExternalUsers.Count; i++)
                        {
                            loDataSet = new DataSet();
                            // One GetNextId call per external user, so three external users take
                            // three separate ids, all before the batch runs.
                            CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.MeetingExternalUsers.MEETING_EXT_USER_ID, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(GetNextId(CEnumerator.Meeting.Identifiers.MeetingExternalUserId, 1)), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.MeetingExternalUsers.MEETING_ID, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(lnMeetingId), CEnumerator.DBManager.DBOperators.EqualTo);

                            if (!String.IsNullOrEmpty(oCreateMeeting.meetingExternalUsers[i].EXTERNAL_EMAIL_ID))
                                CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.MeetingExternalUsers.EXTERNAL_EMAIL_ID, CEnumerator.DBManager.DataTypes.StringType, Convert.ToString(oCreateMeeting.meetingExternalUsers[i].EXTERNAL_EMAIL_ID), CEnumerator.DBManager.DBOperators.EqualTo);

                            // Every external user is written as a Participant; any type given on
                            // the request entry is not used.
                            CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.MeetingExternalUsers.USER_TYPE, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString((int)CEnumerator.Meeting.MeetingUser.Participant), CEnumerator.DBManager.DBOperators.EqualTo);

                            CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.MeetingExternalUsers.CREATED_ON, CEnumerator.DBManager.DataTypes.DateType, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.MeetingExternalUsers.CREATED_BY, CEnumerator.DBManager.DataTypes.StringType, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);

                            loSqlStatements.Add(CSQLManager.GetSQL("MEETING_EXT_USERS", loDataSet));
                        }
                    }
                }
                #endregion

                #region MeetingAttachments Table
                // A document helper is created only when attachments are present.
                if ((oCreateMeeting.meetingAttachments != null) && (oCreateMeeting.meetingAttachments.Count > 0))
                {
                    loDocument = new CDocument(ref moBaton);
                    for (int i = 0; i < oCreateMeeting.meetingAttachments.Count; i++)
                    {
                        // Reset for each attachment so the file id from an earlier attachment is
                        // not reused if ManageFile does not set one.
                        lnFileId = -1;
                        // ManageFile registers the file under the Meeting document type and
                        // returns its file id by reference. This happens before the batch runs, so
                        // it does not wait for the meeting rows to be written.
                        if (loDocument.ManageFile(CEnumerator.Document.DocumentType.Meeting, oCreateMeeting.meetingAttachments[i].FILE_NAME, oCreateMeeting.meetingAttachments[i].FILE_URL, "", 0, ref lnFileId, "", -1, "", "") == CEnumerator.ReturnCode.Successful)
                        {
                            // When ManageFile does not succeed, that attachment gets no row and no
                            // message, and the loop moves on to the next one.
                            loDataSet = new DataSet();
                            CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.MeetingAttachments.MEETING_ID, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(lnMeetingId), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.MeetingAttachments.FILE_ID, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(lnFileId), CEnumerator.DBManager.DBOperators.EqualTo);
                            if (!String.IsNullOrEmpty(oCreateMeeting.meetingAttachments[i].REMARKS))
                                CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.MeetingAttachments.REMARKS, CEnumerator.DBManager.DataTypes.StringType, Convert.ToString(oCreateMeeting.meetingAttachments[i].REMARKS), CEnumerator.DBManager.DBOperators.EqualTo);

                            loSqlStatements.Add(CSQLManager.GetSQL("MEETING_ATTACHMENTS", loDataSet));
                        }

                    }
                }
                #endregion

                #region MeetingAgenda Table
                if ((oCreateMeeting.meetingAgendas != null) && (oCreateMeeting.meetingAgendas.Count > 0))
                {
                    for (int i = 0; i < oCreateMeeting.meetingAgendas.Count; i++)
                    {
                        loDataSet = new DataSet();
                        // Each agenda item gets its own id from GetNextId. SL_NO and DESCRIPTION
                        // are copied from the request as given, so the caller decides the order
                        // and numbering of the items.
                        CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.MeetingAgenda.AGENDA_ID, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(GetNextId(CEnumerator.Meeting.Identifiers.MeetingAgenda, 1)), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.MeetingAgenda.MEETING_ID, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(lnMeetingId), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.MeetingAgenda.DESCRIPTION, CEnumerator.DBManager.DataTypes.StringType, Convert.ToString(oCreateMeeting.meetingAgendas[i].DESCRIPTION), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref loDataSet, Wrench_SQLBank.Meeting.MeetingAgenda.SL_NO, CEnumerator.DBManager.DataTypes.NumberType, Convert.ToString(oCreateMeeting.meetingAgendas[i].SL_NO), CEnumerator.DBManager.DBOperators.EqualTo);

                        loSqlStatements.Add(CSQLManager.GetSQL("MEETING_AGENDA", loDataSet));
                    }
                }
                #endregion

                #region Executing the batch of queries
                // Holds at least the header statement here, since that is always added before the
                // child rows.
                if (loSqlStatements.Count > 0)
                {
                    // All statements go to ExecuteSQL in one call, in the order they were added:
                    // header first, then deliverables, users, external users, attachments and
                    // agendas. If the call does not succeed, the method returns Failed without
                    // adding a message here.
                    if (oDBManager.ExecuteSQL(loSqlStatements) == CEnumerator.ReturnCode.Successful)
                    {
                        // Logged against the new meeting id and the reference number only after
                        // the batch has succeeded.
                        LogOperation(CEnumerator.Meeting.Operations.CreateMeeting, lnMeetingId, "Meeting '" + oCreateMeeting.meetingHeader.MEETING_REF_NO + "' has been created.");
                        lReturnCode = CEnumerator.ReturnCode.Successful;
                        // Writes the allocated id back into the caller's header object, so the
                        // caller can read the new meeting id from the object it passed in.
                        oCreateMeeting.meetingHeader.MEETING_ID = lnMeetingId;
                        CNumberGenerator numbergenerator = new CNumberGenerator(ref moBaton);
                        // Tells the number generator that this reference number is now used by the
                        // meeting with this id. If this call throws, the return code already set
                        // to Successful stays and is returned after the catch adds its message.
                        numbergenerator.UpdateNumberGenerationStatus(oCreateMeeting.meetingHeader.MEETING_REF_NO, (int)CEnumerator.NumberGeneratorReference.Meeting, lnMeetingId);
                    }
                }
                #endregion
                #endregion
            }
            catch (Exception loEx)
            {
                // Any exception in the build or run steps becomes message 1 of the meeting module,
                // with the exception text as its only argument.
                loMessageArguments = new List<String>();
                loMessageArguments.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MeetingManagement, 1, loMessageArguments), "", -1, -1, "");
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the diagnostics start
                // and end calls are always paired.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null; oDBManager = null; loSqlStatements = null; oTools = null; loDocument = null;
            }

            // Failed unless the batch ran successfully, as set above.
            return lReturnCode;
        }

        #endregion
    }
}
