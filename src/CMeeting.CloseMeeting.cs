/*
 * Closes a meeting and records an invitee's acceptance of one. Both actions build SQL text from a
 * shared query bank and run it through a database manager created on the shared moBaton.
 * CloseMeeting and MeetingAccept each run a validation first, queue their statements in a list
 * that goes to one ExecuteSQL call, and write a log entry through LogOperation only after that
 * call returns Success. Failures are reported by adding numbered MEETING messages to
 * moBaton.Messages rather than by throwing. Each method returns the NotSet value cast to
 * ReturnCode unless it reaches Success, and brackets its work with diagnostics Start and End
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;

namespace PelvaNix 
{
    /// <summary>
    /// The class for Meeting
    /// </summary>
    public partial class CMeeting
    {
        /// <summary>
        /// To Close a Meeting in DataBase
        /// </summary>
        /// <param name="oCloseMeeting">closing Meeting</param>
        /// <returns>>0 success,  -1 failure</returns>
        public CEnumerator.ReturnCode CloseMeeting(Wrench_DataContract.Meeting.Meeting oCloseMeeting)
        {
            // Returned unchanged on every path that does not reach the final Success assignment,
            // including the early returns and the catch block; the methods in this file compare a
            // validation result against this same NotSet value to detect failure.
            CEnumerator.ReturnCode iReturnCode = (CEnumerator.ReturnCode)CEnumerator.SpecialValues.NotSet;
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_Utilities.CTools oTools = null;

            List<string> slMessageParam = null;
            List<string> slSQLList = null;
            List<string> slSQLParam = null;

            DataSet oDSCloseMeeting = null;
            DataSet oDSMeetingHeader = null;

            bool lbIsSuccess = true;
            string strSQL = String.Empty;
            string strMeetingRefNo = String.Empty;

            int liStatus = (int)CEnumerator.SpecialValues.NotSet;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oTools = new Wrench_Utilities.CTools(ref moBaton);

                // A null meeting adds message 2 and returns NotSet; the return inside try still
                // runs the finally block, so the diagnostics End call is still made.
                if (oCloseMeeting == null)
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 2), "", (int)CEnumerator.SpecialValues.NotSet,
                        (int)CEnumerator.SpecialValues.NotSet, "",1, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CEnumerator.SpecialValues.NotSet);
                    return iReturnCode;
                }

                // Only a result equal to NotSet stops the close here; any other return code from
                // the validation lets it continue.
                if (ValidateCloseMeeting(oCloseMeeting) == (CEnumerator.ReturnCode)CEnumerator.SpecialValues.NotSet)
                    return iReturnCode;

                slMessageParam = new List<string>();
                oDSCloseMeeting = new DataSet();

                slSQLList = new List<string>();
                slSQLParam = new List<string>();

                slSQLParam.Add(oCloseMeeting.meetingHeader.MEETING_ID.ToString());
                // Loads the current meeting row by MEETING_ID; it supplies both the STATUS that
                // decides the new status and the MEETING_REF_NO used later in the log text.
                oDSMeetingHeader = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.MEETING,
                    (int)CEnumerator.Meeting.Queries.GetMeetingById, slSQLParam));
                // A missing DataSet, a DataSet with no table, or a table with no row is reported
                // with the same message 2 as a null input.
                if (oDSMeetingHeader == null || oDSMeetingHeader.Tables.Count < 1 || oDSMeetingHeader.Tables[0].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 2), "", (int)CEnumerator.SpecialValues.NotSet,
                        (int)CEnumerator.SpecialValues.NotSet, "", 1, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CEnumerator.SpecialValues.NotSet);
                    return iReturnCode;
                }
                // int.TryParse writes 0 to liStatus when STATUS is empty or not numeric, so that
                // 0, not NotSet, is what gets compared against the meeting statuses below.
                int.TryParse(oDSMeetingHeader.Tables[0].Rows[0]["STATUS"].ToString(), out liStatus);

                slSQLParam = new List<string>();
                slSQLParam.Add(oCloseMeeting.meetingHeader.MEETING_ID.ToString());
                // The invitee document type rows for the meeting are queued for deletion first,
                // ahead of the status update in the same batch.
                slSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.MEETING,
                 (int)CEnumerator.Meeting.Queries.DeleteMeetingInviteeDocumentTypesByMeetingId, slSQLParam));

                // Recreated so the SET text built below holds only the close fields.
                oDSCloseMeeting = new DataSet();
                // Example: a meeting stored as Scheduled or InProgress is set to Cancelled, while
                // a meeting in any other status is set to Completed.
                if(liStatus == (int)CEnumerator.MeetingStatus.InProgress|| liStatus == (int)CEnumerator.MeetingStatus.Scheduled)
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDSCloseMeeting, "STATUS", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.MeetingStatus.Cancelled).ToString());
                else
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDSCloseMeeting, "STATUS", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.MeetingStatus.Completed).ToString());

                // CLOSED_ON and LAST_EDITED_ON both take the date from oTools.GetDate at DateOnly
                // accuracy, and both BY fields take the current login name.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSCloseMeeting, "CLOSED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.DateOnly, false));
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSCloseMeeting, "CLOSED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSCloseMeeting, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.DateOnly, false));
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSCloseMeeting, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName);
                // GetSetStatement turns the collected parameters into SET text using the client
                // time zone; that text is the first positional parameter of UpdateMeetingStatus
                // and the meeting id is the second.
                strSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSCloseMeeting);
                slSQLParam = new List<string>();

                slSQLParam.Add(strSQL);
                slSQLParam.Add(oCloseMeeting.meetingHeader.MEETING_ID.ToString());
                slSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.MEETING,
                    (int)CEnumerator.Meeting.Queries.UpdateMeetingStatus, slSQLParam));

                // Both statements are already in the list here, so this block always runs and they
                // reach ExecuteSQL together in one call.
                if (slSQLList.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(slSQLList) == CEnumerator.ReturnCode.Success)
                    {
                        // The reference number comes from the header row loaded before the update,
                        // not from a fresh read.
                        LogOperation(CEnumerator.Meeting.Operations.CLOSE_MEETING,
                            Convert.ToInt32(oCloseMeeting.meetingHeader.MEETING_ID), "Meeting '" + oDSMeetingHeader.Tables[0].Rows[0]["MEETING_REF_NO"].ToString() + "' has been closed.");                    }
                    else
                        lbIsSuccess = false;
                }

                // lbIsSuccess is cleared only when ExecuteSQL does not return Success; in that
                // case no message is added here and NotSet is returned.
                if ((lbIsSuccess))
                    iReturnCode = CEnumerator.ReturnCode.Success;

            }
            catch (Exception poException)
            {
                // Any exception, including one from LogOperation after the SQL has run, is
                // reported as message 1 with the exception text, and the return stays NotSet
                // because Success is assigned only after logging.
                slMessageParam = new List<string>();
                slMessageParam.Add(poException.Message);
                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 1, slMessageParam), "", (int)CEnumerator.SpecialValues.NotSet, (int)CEnumerator.SpecialValues.NotSet,
                        "", 1, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CEnumerator.SpecialValues.NotSet);
            }
            finally
            {
                // Runs on every exit path, including the early returns, so each Start call is
                // matched by an End call.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                slSQLList = null;
                slSQLParam = null;
                oDSMeetingHeader = null;
                oDSCloseMeeting = null;
                oTools = null;
                slMessageParam = null;
            }
            return iReturnCode;
        }

        /// <summary>
        /// To Validate Accept Meeting
        /// </summary>
        /// <param name="oMeetingAccept">Validating Meeting</param>
        /// <returns>>0 success,  -1 failure</returns>
        public CEnumerator.ReturnCode ValidateMeetingAccept(Wrench_DataContract.Meeting.Meeting oMeetingAccept)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            // The result becomes Success only if liIsFailed is still true at the end; every
            // failing check clears it and adds its own message, so one call can add several
            // messages.
            CEnumerator.ReturnCode lReturnCode = (CEnumerator.ReturnCode)CEnumerator.SpecialValues.NotSet;
            Wrench_Utilities.CDBManager oDBManager = null;

            List<string> slMessageParam = null;
            List<string> slSQLParam = null;
            List<string> slSQLList = null;

            DataSet oDSMeetingInvitee = null;
            DataRow[] loDataRow = null;

            bool liIsFailed = true;
            int status = (int)CEnumerator.SpecialValues.NotSet;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                if (oMeetingAccept == null)
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 2), "", (int)CEnumerator.SpecialValues.NotSet,
                        (int)CEnumerator.SpecialValues.NotSet, "",1, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CEnumerator.SpecialValues.NotSet);
                    return lReturnCode;
                }

                slSQLList = new List<string>();
                slSQLParam = new List<string>();

                // The same one-item parameter list feeds both queries, so both are keyed on
                // MEETING_ID.
                slSQLParam.Add(oMeetingAccept.meetingHeader.MEETING_ID.ToString());
                slSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.MEETING,
                (int)CEnumerator.Meeting.Queries.GetMeetingById, slSQLParam));
                slSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.MEETING,
                (int)CEnumerator.Meeting.Queries.GetMeetingInviteesByMeetingId, slSQLParam));

                oDSMeetingInvitee = new DataSet();
                // The two queries go to GetData as one list; the code then reads Tables[0] as the
                // meeting row and Tables[1] as its invitee rows, in the order the queries were
                // added.
                oDSMeetingInvitee = oDBManager.GetData(slSQLList);

                if (oDSMeetingInvitee != null && oDSMeetingInvitee.Tables.Count > 0 && oDSMeetingInvitee.Tables[0].Rows.Count > 0)
                {
                    // An unparsable STATUS leaves 0 in status, as in CloseMeeting; acceptance is
                    // allowed only from Scheduled, and any other value adds message 170.
                    int.TryParse(oDSMeetingInvitee.Tables[0].Rows[0]["STATUS"].ToString(), out status);
                    if (status != (int)CEnumerator.MeetingStatus.Scheduled)
                    {
                        this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 170), "", (int)CEnumerator.SpecialValues.NotSet,
                       (int)CEnumerator.SpecialValues.NotSet, "", 1, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CEnumerator.SpecialValues.NotSet);
                        liIsFailed = false;
                    }

                    // When the meeting has no invitee rows at all, the membership check below is
                    // skipped and only the status check applies.
                    if (oDSMeetingInvitee.Tables[1].Rows.Count > 0)
                    {
                        // Single quotes in the login name are doubled for the DataTable.Select
                        // filter syntax and a null login becomes an empty string, so a login a'b
                        // yields the filter LOGIN_NAME = 'a''b'.
                        loDataRow = oDSMeetingInvitee.Tables[1].Select("LOGIN_NAME = " + '\u0027' + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + '\u0027');
                        // A current user who is not among the invitees adds message 66, even when
                        // the status check above has already failed.
                        if (loDataRow == null || loDataRow.Length == 0)
                        {
                            this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 66), "", (int)CEnumerator.SpecialValues.NotSet,
                       (int)CEnumerator.SpecialValues.NotSet, "", 1, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CEnumerator.SpecialValues.NotSet);
                            liIsFailed = false;
                        }
                    }
                }
                else
                {
                    // Without a meeting row, the invitee table is never examined.
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 19), "", (int)CEnumerator.SpecialValues.NotSet,
                       (int)CEnumerator.SpecialValues.NotSet, "", 1, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CEnumerator.SpecialValues.NotSet);
                    liIsFailed = false;
                }

                // This is reached even when no meeting row was found. In that case only message 19
                // is added and the flag is cleared.
                if ((liIsFailed))
                    lReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception poException)
            {
                // An exception adds message 1 with its text and leaves lReturnCode at NotSet.
                slMessageParam = new List<string>();
                slMessageParam.Add(poException.Message);
                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 1, slMessageParam), "", (int)CEnumerator.SpecialValues.NotSet, (int)CEnumerator.SpecialValues.NotSet,
                        "", 1, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CEnumerator.SpecialValues.NotSet);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                slMessageParam = null;
                oDSMeetingInvitee = null;
                slSQLParam = null;
                slSQLList = null;
                loDataRow = null;
            }
            return lReturnCode;
        }

        /// <summary>
        /// To Accept a meeting
        /// </summary>
        /// <param name="oMeetingAccept">Accept Meeting</param>
        /// <returns>>0 success,  -1 failure</returns>
        public CEnumerator.ReturnCode MeetingAccept(Wrench_DataContract.Meeting.Meeting oMeetingAccept)
        {
            CEnumerator.ReturnCode liReturnCode = (CEnumerator.ReturnCode)CEnumerator.SpecialValues.NotSet;
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_Utilities.CTools oTools = null;

            DataSet oDSMeetingAccept = null;
            DataSet oDSMeetingHdr = null;

            List<string> oSLSQLList = null;
            List<string> oSLParam = null;
            List<string> oSLMsgParam = null;

            string strSQL = string.Empty;
            string strMeetingRefNo = string.Empty;
            string strUserName = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oTools = new Wrench_Utilities.CTools(ref moBaton);

                if (oMeetingAccept == null)
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 2), "", (int)CEnumerator.SpecialValues.NotSet,
                        (int)CEnumerator.SpecialValues.NotSet, "",1, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CEnumerator.SpecialValues.NotSet);
                    return liReturnCode;
                }

                // A failed validation returns NotSet without adding anything here; the messages
                // come from ValidateMeetingAccept.
                if (ValidateMeetingAccept(oMeetingAccept) == (CEnumerator.ReturnCode)CEnumerator.SpecialValues.NotSet)
                    return liReturnCode;

                oSLSQLList = new List<string>();
                oDSMeetingAccept = new DataSet();

                // The first statement only stamps LAST_EDITED_ON and LAST_EDITED_BY on the meeting
                // through the UpdateMeetingStatus query; its SET text carries no STATUS field.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSMeetingAccept, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.DateOnly, false));
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSMeetingAccept, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName);
                strSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSMeetingAccept);
                oSLParam = new List<string>();

                oSLParam.Add(strSQL);
                oSLParam.Add(oMeetingAccept.meetingHeader.MEETING_ID.ToString());
                oSLSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.MEETING,
                    (int)CEnumerator.Meeting.Queries.UpdateMeetingStatus, oSLParam));


                // Recreated so the invitee update's SET text holds only STATUS and ACKNOWLEDGE_ON,
                // not the edit stamps above.
                oDSMeetingAccept = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSMeetingAccept, "STATUS", CEnumerator.DBManager.DataTypes.Numeric, ((int)CEnumerator.MeetingStatus.Accepted).ToString());
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSMeetingAccept, "ACKNOWLEDGE_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.DateOnly, false));
                strSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSMeetingAccept);
                oSLParam = new List<string>();

                oSLParam.Add(strSQL);
                oSLParam.Add(oMeetingAccept.meetingHeader.MEETING_ID.ToString());
                // The login name is the third parameter, so this query is keyed by both the
                // meeting id and the current login, and it sets that invitee's status to Accepted.
                oSLParam.Add(moBaton.msLoginName);
                oSLSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.MEETING,
                    (int)CEnumerator.Meeting.Queries.UpdateMeetingInviteeStatusByMeetingIdAndUserName, oSLParam));

                if (oSLSQLList.Count > 0)
                {
                    // If ExecuteSQL does not return Success, no message is added here and NotSet
                    // is returned.
                    if (oDBManager.ExecuteSQL(oSLSQLList) == CEnumerator.ReturnCode.Success)
                    {
                        // Success is set before the lookups and logging below, so an exception
                        // from them adds message 1 through the catch block, yet the method still
                        // returns Success.
                        liReturnCode = CEnumerator.ReturnCode.Success;

                        oDSMeetingHdr = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDSMeetingHdr, "MEETING_ID", CEnumerator.DBManager.DataTypes.Numeric, oMeetingAccept.meetingHeader.MEETING_ID.ToString());
                        // GetFieldValue reads MEETING_REF_NO from MEETING_HEADER using the
                        // MEETING_ID parameter; a fresh DataSet before each lookup keeps the two
                        // filter sets apart.
                        oDBManager.GetFieldValue<string>("MEETING_HEADER", "MEETING_REF_NO", ref strMeetingRefNo, oDSMeetingHdr);

                        oDSMeetingHdr = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDSMeetingHdr, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName);
                        // The user's display name is looked up in USER_MSTR by the current login
                        // name for the log text.
                        oDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref strUserName, oDSMeetingHdr);

                        LogOperation(CEnumerator.Meeting.Operations.MEETING_ACCEPT,
                            Convert.ToInt32(oMeetingAccept.meetingHeader.MEETING_ID), "Meeting '" + strMeetingRefNo + "' invitee '" + strUserName + "'" + " respond against the meeting request.");
                    }
                }
            }
            catch (Exception exp)
            {
                oSLMsgParam = new List<string>();
                oSLMsgParam.Add(exp.Message);
                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 1, oSLMsgParam), "", (int)CEnumerator.SpecialValues.NotSet, (int)CEnumerator.SpecialValues.NotSet,
                        "", 1, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode)CEnumerator.SpecialValues.NotSet);
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the diagnostics Start
                // is always matched by an End.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oSLSQLList = null;
                oSLParam = null;
                oDBManager = null;
                oDiagnostics = null;
                oDSMeetingAccept = null;
                oDSMeetingHdr = null;
                oTools = null;
                oSLMsgParam = null;
            }
            return liReturnCode;
        }
    }
}
