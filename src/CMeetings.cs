/*
 * Implements meeting workflow steps for the user held in moBaton: checking and scheduling a
 * meeting, processing a scheduled meeting, and checking whether a meeting may be closed. Each
 * method brackets its work with CDiagnostics start and end calls. It builds SQL through
 * CSQLManager from module and message codes plus ordered string parameter lists, and runs that SQL
 * through its own CDBManager. Problems are reported by adding messages to moBaton.Messages rather
 * than by throwing. Results start as InitFail and become Success only when every check passes.
 * ScheduleMeeting runs ValidateScheduleMeeting first and ProcessMeeting runs
 * ValidateProcessMeeting first, and only ProcessMeeting wraps its writes in an explicit
 * transaction that finally commits or rolls back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Meeting;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using CEnumerator = Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CMeeting
    {
        /// <summary>
        /// Returns Success or InitFail for whether the logged-in user may schedule the meeting. The
        /// status check and the room-manager check both run, so one call can add both MeetingClose
        /// and MeetingNotByRoomManager. A null meeting adds MeetingNotFound, and an exception adds
        /// CaughtException; both also yield InitFail.
        /// </summary>
        public CEnumerator.ReturnCode ValidateScheduleMeeting(Meeting oScheduleMeeting)
        {
            CDiagnostics _CDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.InitFail;
            CDBManager oDBManager = null;
            List<string> oParm = null;
            List<string> lstParm = null;
            DataSet dsOut = null;
            DataSet dsRef = null;
            // Starts at -1 and is compared only when GetFieldValue reports Success.
            int Status = -1;
            // Collects the outcome of both checks so that the second check still runs after the
            // first one fails.
            bool Validation = true;
            try
            {
                _CDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                if (oScheduleMeeting == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.MeetingNotFound));
                    return eRetVal;
                }

                dsOut = new DataSet();
                // The parameter dataset describes the filter MEETING_ID equal to this meeting's
                // id, which GetFieldValue uses to pick the header row.
                CSQLManager.MakeParm(ref dsOut, "MEETING_ID", CEnumerator.DBManager.DataTypes.Int32, Convert.ToString(oScheduleMeeting.meetingHeader.MEETING_ID), CEnumerator.DBManager.DBOperators.Equal);
                // If the status cannot be read, the open-status check is skipped rather than
                // failing validation. Only a status that was read and is not Open adds
                // MeetingClose.
                if (oDBManager.GetFieldValue<Int32>("MEETING_HEADER", "STATUS", ref Status, dsOut) == CEnumerator.ReturnCode.Success)
                {
                    if (Status != (int)CMsgManager.MeetingStatusCode.Open)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.MeetingClose));
                        Validation = false;
                    }
                }
                // Parameter order is meeting id, then login name, matching how GetSQL fills the
                // GetMeetingRoomsOfManager statement.
                lstParm = new List<string>();
                lstParm.Add(Convert.ToString(oScheduleMeeting.meetingHeader.MEETING_ID));
                lstParm.Add(moBaton.msLoginName);
                dsRef = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.GetMeetingRoomsOfManager, lstParm), false);
                // A null, table-less or empty result all mean the user is not taken as manager of
                // the meeting's room.
                if (dsRef == null || dsRef.Tables.Count < 1 || dsRef.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.MeetingNotByRoomManager));
                    Validation = false;
                }

                // Success only when neither check cleared Validation.
                if (Validation == true)
                {
                    eRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed as the message parameter, and eRetVal stays
                // InitFail.
                oParm = new List<string>();
                oParm.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.CaughtException, oParm));
            }
            finally
            {
                // Runs on every exit, including the early return for a null meeting.
                _CDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                _CDiagnostics = null;
                oDBManager = null;
                oParm = null;
                dsOut = null;
                lstParm = null;
                dsRef = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Marks the meeting header and the participant record as Scheduled, then logs the action
        /// with the meeting's reference number. Returns InitFail for a null meeting, a failed
        /// validation, a failed update or an exception. A failed update adds no message from this
        /// method.
        /// </summary>
        public CEnumerator.ReturnCode ScheduleMeeting(Meeting oScheduleMeeting)
        {
            CEnumerator.ReturnCode eRetval = CEnumerator.ReturnCode.InitFail;
            CDiagnostics _CDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oParm = null;
            List<string> lstParms = null;
            List<string> SQLStatements = null;
            DataSet hDSparams = null;
            DataSet dsOut = null;
            CTools _CTools = null;
            bool isValid = true;
            var setStatement = string.Empty;

            try
            {
                _CDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                _CTools = new CTools(ref moBaton);
                if (oScheduleMeeting == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.MeetingNotFound));
                    return eRetval;
                }

                // ValidateScheduleMeeting yields only Success or InitFail, so this test amounts to
                // requiring Success. Its messages are already on moBaton.
                if (ValidateScheduleMeeting(oScheduleMeeting) == CEnumerator.ReturnCode.InitFail)
                {
                    return eRetval;
                }

                // Both update statements are collected here and sent together in one ExecuteSQL
                // call.
                SQLStatements = new List<string>();

                //update Meeting Header
                hDSparams = new DataSet();
                // Header SET columns are status Scheduled, the scheduled time and user, and the
                // last-edited time and user. Both users are the login name from moBaton.
                CSQLManager.MakeParm(ref hDSparams, "STATUS", CEnumerator.DBManager.DataTypes.Int32, Convert.ToString((int)CMsgManager.MeetingStatusCode.Scheduled), CEnumerator.DBManager.DBOperators.Equal);
                // Each date column gets its own GetDate call at DateTime accuracy.
                CSQLManager.MakeParm(ref hDSparams, "SCHEDULED_ON", CEnumerator.DBManager.DataTypes.DateTime, _CTools.GetDate(CEnumerator.TimeAccuracy.DateTime), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref hDSparams, "SCHEDULED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref hDSparams, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, _CTools.GetDate(CEnumerator.TimeAccuracy.DateTime), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref hDSparams, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                // Turns the parameter rows into SET text, with the client time zone from moBaton
                // passed along.
                setStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, hDSparams);

                lstParms = new List<string>();
                lstParms.Add(setStatement);
                // The SET text comes first and the meeting id second, matching the
                // UpdateMeetingHeaderStatus statement's parameters.
                lstParms.Add(Convert.ToString(oScheduleMeeting.meetingHeader.MEETING_ID));
                SQLStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.UpdateMeetingHeaderStatus, lstParms));

                //update participant's code
                hDSparams = new DataSet();
                // A fresh dataset keeps the participant SET text to STATUS only, without the
                // header columns above.
                CSQLManager.MakeParm(ref hDSparams, "STATUS", CEnumerator.DBManager.DataTypes.Int32, Convert.ToString((int)CMsgManager.MeetingStatusCode.Scheduled), CEnumerator.DBManager.DBOperators.Equal);
                setStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, hDSparams);

                lstParms = new List<string>();
                lstParms.Add(setStatement);
                lstParms.Add(Convert.ToString(oScheduleMeeting.meetingHeader.MEETING_ID));
                // The third parameter for UpdateDirectoryMemberCode is the current login name.
                lstParms.Add(moBaton.msLoginName);
                SQLStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.UpdateDirectoryMemberCode, lstParms));

                // Count is always 2 here, so the outcome rests on ExecuteSQL alone.
                if (SQLStatements.Count > 0 && oDBManager.ExecuteSQL(SQLStatements) != CEnumerator.ReturnCode.Success)
                {
                    isValid = false;                    
                }
                if (isValid)
                {
                    //get meeting ref code for message
                    SQLStatements = new List<string>();
                    lstParms = new List<string>();
                    lstParms.Add(Convert.ToString(oScheduleMeeting.meetingHeader.MEETING_ID));
                    // FilterFields trims the header query to MEETING_REF_NO, the only column the
                    // log text uses.
                    SQLStatements.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.GetMeetingHeader, lstParms), "MEETING_REF_NO"));
                    // The log line then reads row 0 of table 0, so it needs at least one returned
                    // row.
                    dsOut = oDBManager.GetData(SQLStatements, false);
                    //log the action
                    LogOperation(CEnumerator.Meeting.Operations.MeetingScheduleByReservee, Convert.ToInt32(oScheduleMeeting.meetingHeader.MEETING_ID), "Meeting '" + dsOut.Tables[0].Rows[0]["MEETING_REF_NO"].ToString() + "' has been scheduled.");
                    // Success is set only after logging. An exception while reading the reference
                    // number or logging therefore returns InitFail, even though the updates have
                    // already run.
                    eRetval = CEnumerator.ReturnCode.Success;
                }
            }

            catch (Exception ex)
            {
                // The exception text becomes the CaughtException message parameter.
                oParm = new List<string>();
                oParm.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.CaughtException, oParm));
            }
            finally
            {
                // Runs on every exit, including the early returns inside try.
                _CDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                _CDiagnostics = null;
                oDBManager = null;
                SQLStatements = null;
                lstParms = null;
                dsOut = null;
                hDSparams = null;
                _CTools = null;
            }

            return eRetval;
        }

        /// <summary>
        /// Processes a scheduled meeting inside one database transaction. Depending on the first
        /// batched query, it either marks cancelled participants or updates participant statuses,
        /// publishes the meeting and, when no incomplete participants remain, closes it. It returns
        /// Success only when every step succeeds and the commit in finally also succeeds.
        /// </summary>
        public CEnumerator.ReturnCode ProcessMeeting(Meeting oProcessMeeting)
        {
            CEnumerator.ReturnCode eRetval = CEnumerator.ReturnCode.InitFail;
            CDiagnostics _CDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oParm = null;
            List<string> lstParms = null;
            List<string> SQLStatements = null;
            DataSet dsIncompleted = null;
            DataSet dsOut = null;
            CTools _CTools = null;
            bool isValid = true;
            // Starts as FailedDB, so finally neither commits nor rolls back when the method leaves
            // before a transaction begins. It is set back to FailedDB before each commit or
            // rollback, so the transaction is ended at most once.
            CEnumerator.ReturnCode eDBTransactionFlag = CEnumerator.ReturnCode.FailedDB;

            try
            {
                _CDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                _CTools = new CTools(ref moBaton);

                if (oProcessMeeting == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.MeetingNotFound));
                    return eRetval;
                }
                // Any result other than Success from ValidateProcessMeeting stops here.
                if (ValidateProcessMeeting(oProcessMeeting) != CEnumerator.ReturnCode.Success)
                {
                    return eRetval;
                }

                //starting db transaction
                eDBTransactionFlag = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BeginTrasaction);
                // Only InitFail stops the method here. Any other non-Success result lets the work
                // continue, but finally then neither commits nor rolls back, because the flag is
                // not Success.
                if (eDBTransactionFlag == CEnumerator.ReturnCode.InitFail)
                {
                    return CEnumerator.ReturnCode.InitFail;
                }

                // Two queries go into one GetData call. Table 0 comes from
                // ValidateMeetingOnProcess, run with the meeting id and the Scheduled status code.
                // Table 1 comes from GetMeetingCancelledUsers and is read again by the log line
                // near the end.
                SQLStatements = new List<string>();
                lstParms = new List<string>();
                lstParms.Add(Convert.ToString(oProcessMeeting.meetingHeader.MEETING_ID));
                lstParms.Add(Convert.ToInt32(CMsgManager.MeetingStatusCode.Scheduled).ToString());
                SQLStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.ValidateMeetingOnProcess, lstParms));
                lstParms = new List<string>();
                lstParms.Add(Convert.ToString(oProcessMeeting.meetingHeader.MEETING_ID));
                SQLStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.GetMeetingCancelledUsers, lstParms));
                dsOut = oDBManager.GetData(SQLStatements, false);
                // Rows in table 0 choose the cancellation branch. A null, table-less or empty
                // result chooses the participant-status branch.
                if (dsOut != null && dsOut.Tables.Count > 0 && dsOut.Tables[0].Rows.Count > 0)
                {
                    //update status to cancelled for cancelled participants
                    SQLStatements = new List<string>();
                    lstParms = new List<string>();
                    lstParms.Add(Convert.ToString(oProcessMeeting.meetingHeader.MEETING_ID));
                    // Parameters are the meeting id, then the Cancelled member status code.
                    lstParms.Add(Convert.ToInt32(CMsgManager.MeetingDirectoryMemberStatus.Cancelled).ToString());
                    SQLStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.UpSetMeetingCancelledUsers, lstParms));
                    // If this update fails, isValid is cleared and the transaction is rolled back
                    // in finally.
                    if (SQLStatements.Count > 0 && oDBManager.ExecuteSQL(SQLStatements) == CEnumerator.ReturnCode.Success)
                    {
                    }
                    else
                    {
                        isValid = false;
                    }
                }
                else
                {
                //update participant's code
                    SQLStatements = new List<string>();
                    lstParms = new List<string>();
                    lstParms.Add(Convert.ToString(oProcessMeeting.meetingHeader.MEETING_ID));
                    // This statement and the UpdateMeetingDirectoMemberStatus statement run
                    // together in one ExecuteSQL call. The update receives the meeting id and the
                    // ResvTakenPlace status code.
                    SQLStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.GetDirectoryKeyAndCodeOfLoginName, lstParms));
                    lstParms = new List<string>();
                    lstParms.Add(Convert.ToString(oProcessMeeting.meetingHeader.MEETING_ID));
                    lstParms.Add(Convert.ToInt32(CMsgManager.MeetingDirectoryMemberStatus.ResvTakenPlace).ToString());
                    SQLStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.UpdateMeetingDirectoMemberStatus, lstParms));

                    if (SQLStatements.Count > 0 && oDBManager.ExecuteSQL(SQLStatements) == CEnumerator.ReturnCode.Success)
                    {
                        //send meeting schedule mail to participants
                        if (PublishMeeting(oProcessMeeting) == CEnumerator.ReturnCode.InitFail)
                        {
                            //Rollback if transaction started
                            isValid = false;
                            // Rolling back here and resetting the flag means finally sees FailedDB
                            // and does not roll back again. The return below still passes through
                            // finally.
                            if (eDBTransactionFlag == CEnumerator.ReturnCode.Success)
                            {
                                eDBTransactionFlag = CEnumerator.ReturnCode.FailedDB;
                                if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBackTransaction) != CEnumerator.ReturnCode.Success)
                                {
                                    // A failed rollback is written through TransactionErrorLogger
                                    // and returns InitFail at once.
                                    _CTools.TransactionErrorLogger("Method Name : ProcessMeeting" + "\t" + " Transaction Rollback Failed");
                                    return CEnumerator.ReturnCode.InitFail;
                                }
                            }
                            // eRetval is still InitFail at this point.
                            return eRetval;
                        }

                        //get by default done participants
                        SQLStatements = new List<string>();
                        lstParms = new List<string>();
                        lstParms.Add(Convert.ToString(oProcessMeeting.meetingHeader.MEETING_ID));
                        SQLStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.GetMeetingParticipantIncompletedMembers, lstParms));
                        dsIncompleted = new DataSet();
                        dsIncompleted = oDBManager.GetData(SQLStatements, false);
                        // CloseMeeting runs only when the query returns a table with zero rows. A
                        // null or table-less result skips closing, and the method can still
                        // succeed.
                        if (dsIncompleted != null && dsIncompleted.Tables.Count > 0 && dsIncompleted.Tables[0].Rows.Count == 0)
                        {
                            //schedule close email to reservee
                            if (CloseMeeting(oProcessMeeting) == CEnumerator.ReturnCode.InitFail)
                            {
                                // This is the same early rollback as after PublishMeeting. When
                                // the rollback succeeds, control falls through to the isValid
                                // check instead of returning, and finally does nothing more
                                // because the flag is FailedDB.
                                isValid = false;
                                if (eDBTransactionFlag == CEnumerator.ReturnCode.Success)
                                {
                                    eDBTransactionFlag = CEnumerator.ReturnCode.FailedDB;
                                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBackTransaction) != CEnumerator.ReturnCode.Success)
                                    {
                                        _CTools.TransactionErrorLogger("Method Name : ProcessMeeting" + "\t" + " Transaction Rollback Failed");
                                        return CEnumerator.ReturnCode.InitFail;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        isValid = false;
                    }
                }

                // Both branches reach here with dsOut still holding the batched read from the
                // start. The reference number is taken from row 0 of table 1.
                if (isValid)
                {
                    // eRetval becomes Success before the log call. An exception while building the
                    // log text or logging is therefore reported by the catch, yet finally still
                    // commits and the method returns Success.
                    eRetval = CEnumerator.ReturnCode.Success;
                    //log the action
                    LogOperation(CEnumerator.Meeting.Operations.MeetingReserveeSend, Convert.ToInt32(oProcessMeeting.meetingHeader.MEETING_ID), "Meeting '" + dsOut.Tables[1].Rows[0]["MEETING_REF_NO"].ToString() + "' has been sent.");
                }
            }

            catch (Exception ex)
            {
                // The exception text becomes the CaughtException message parameter, and finally
                // then rolls back any open transaction.
                oParm = new List<string>();
                oParm.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.CaughtException, oParm));
            }
            finally
            {
                // Commits only when the method succeeded and a transaction is open. Every other
                // path with an open transaction rolls back, including after a caught exception.
                if (eRetval == CEnumerator.ReturnCode.Success)
                {
                    if (eDBTransactionFlag == CEnumerator.ReturnCode.Success)
                    {
                        //Commit if transaction started
                        eDBTransactionFlag = CEnumerator.ReturnCode.FailedDB;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.CommitTrasaction) != CEnumerator.ReturnCode.Success)
                        {
                            _CTools.TransactionErrorLogger("Method Name : ProcessMeeting" + "\t" + " Transaction Commit Failed");
                            // This assignment changes the value returned at the end, because that
                            // return follows the finally block. Returns made earlier inside try
                            // have already fixed their value.
                            eRetval = CEnumerator.ReturnCode.InitFail;
                        }
                    }
                }
                else
                {
                    if (eDBTransactionFlag == CEnumerator.ReturnCode.Success)
                    {
                        //Rollback if transaction started
                        eDBTransactionFlag = CEnumerator.ReturnCode.FailedDB;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBackTransaction) != CEnumerator.ReturnCode.Success)
                        {
                            _CTools.TransactionErrorLogger("Method Name : ProcessMeeting" + "\t" + " Transaction Rollback Failed");
                            // Same reasoning as the commit failure above: the final return reports
                            // InitFail.
                            eRetval = CEnumerator.ReturnCode.InitFail;
                        }
                    }
                }
                // Diagnostics end after the commit or rollback attempt, so the traced time covers
                // both.
                _CDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                _CDiagnostics = null;
                oDBManager = null;
                SQLStatements = null;
                lstParms = null;
                dsOut = null;
                _CTools = null;
            }

            return eRetval;
        }

        /// <summary>
        /// Checks that the meeting is not already Completed and that the current user is a
        /// responsible person of type HumanTasker, UserManager or Administrator. A Completed status
        /// returns InitFail at once with MeetingAlreadyCompleted. The other failures add their
        /// message and clear Validation.
        /// </summary>
        public CEnumerator.ReturnCode ValidateCloseMeeting(Meeting oCloseMeeting)
        {
            CDiagnostics _CDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetval = CEnumerator.ReturnCode.InitFail;
            CDBManager oDBManager = null;
            List<string> oParm = null;
            List<string> lstParms = null;
            DataSet dsOut = null;
            bool Validation = true;
            int Status = -1;
            DataSet dsRef = null;

            try
            {
                _CDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                if (oCloseMeeting == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.MeetingNotFound));
                    return eRetval;
                }

                dsOut = new DataSet();
                CSQLManager.MakeParm(ref dsOut, "MEETING_ID", CEnumerator.DBManager.DataTypes.Int32, Convert.ToString(oCloseMeeting.meetingHeader.MEETING_ID), CEnumerator.DBManager.DBOperators.Equal);
                // When the status cannot be read, the completed check is skipped and validation
                // continues with the responsible-person check.
                if (oDBManager.GetFieldValue<Int32>("MEETING_HEADER", "STATUS", ref Status, dsOut) == CEnumerator.ReturnCode.Success)
                {
                    if (Status == (int)CMsgManager.MeetingStatusCode.Completed)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.MeetingAlreadyCompleted));
                        return eRetval;
                    }
                }

                lstParms = new List<string>();
                lstParms.Add(Convert.ToString(oCloseMeeting.meetingHeader.MEETING_ID));
                dsRef = new DataSet();
                // FilterFields keeps only LOGIN_NAME and USER_TYPE from GetResponsiblePersons, the
                // two columns the match below reads.
                dsRef = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.GetResponsiblePersons, lstParms), "LOGIN_NAME, USER_TYPE"), false);
                if (dsRef != null && dsRef.Tables.Count > 0 && dsRef.Tables[0].Rows.Count > 0)
                {
                    // Login names are matched case-insensitively by lower-casing both sides. For
                    // example, a row with "ABC" and type Administrator matches a current login of
                    // "abc", while the same row with any other user type does not.
                    var responseUsers = (from row in dsRef.Tables[0].AsEnumerable()
                                          where (row.Field<string>("LOGIN_NAME").ToLower() == moBaton.msLoginName.ToLower()
                                          && (row.Field<Int32>("USER_TYPE") == (int)CMsgManager.UserType.HumanTasker || row.Field<Int32>("USER_TYPE") == (int)CMsgManager.UserType.UserManager || row.Field<Int32>("USER_TYPE") == (int)CMsgManager.UserType.Administrator))
                                          select row.Field<string>("LOGIN_NAME")).ToList();

                    // An empty match list means the user is listed but not with an allowed type,
                    // or not listed at all, and adds Unauthorised.
                    if (responseUsers == null || responseUsers.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.Unauthorised));
                        Validation = false;
                    }
                }
                else
                {
                    // A meeting with no responsible persons at all is reported as
                    // MeetingParticipantNotFound instead of Unauthorised.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.MeetingParticipantNotFound));
                    Validation = false;
                }
                if (Validation == true)
                {
                    eRetval = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the CaughtException message parameter, and eRetval
                // stays InitFail.
                oParm = new List<string>();
                oParm.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, (int)CMsgManager.BizMessage.CaughtException, oParm));
            }
            finally
            {
                // Runs on every exit, including the early returns for a null or completed meeting.
                _CDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                _CDiagnostics = null;
                oDBManager = null;
                oParm = null;
                dsOut = null;
                lstParms = null;
                dsRef = null;
            }
            return eRetval;
        }
    }
}
