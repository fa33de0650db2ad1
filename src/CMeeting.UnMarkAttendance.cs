/*
 * Records and reverses attendance for a meeting's internal users and external invitees as part of
 * the partial CMeeting class. MarkAttendance and UnMarkAttendance each run a validation step
 * first. They then build one list of update statements: a header statement that stamps
 * LAST_EDITED_ON and LAST_EDITED_BY, followed by per-invitee statements that set ATTENDED to 1 or
 * 0. The whole list is run in a single ExecuteSQL call, and after a successful run the meeting
 * reference number and the caller's user name are looked up to write an operation log entry.
 * ValidateUnMarkAttendance gates the unmark path by checking that the meeting exists, is in
 * Created status and is reachable by the logged-in user, and that each named invitee belongs to
 * it. Problems are reported by adding messages to moBaton.Messages and returning Failure, not by
 * throwing to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_DataContract;
using Wrench_DataContract.Meeting;

using Wrench_FileManager;

using Wrench_Radar;

using Wrench_SQLBank;

using Wrench_Shared;
using CMessages = Wrench_Shared.CMessages;
using CSubObject = Wrench_Shared.SubObject;
using CEnumerator = Wrench_Shared.CEnumerator;

using Wrench_MessageBank;

using Wrench_Utilities;
using CDiagnostics = Wrench_Utilities.CDiagnostics;

namespace PelvaNix
{
    /// <summary>
    /// CMeeting class
    /// </summary>

    public partial class CMeeting
    {
        #region MEMBERS
        /// <summary>
        /// Method to Update Mark user Attendance
        /// </summary>
        /// <param name="oMarkAttendance"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode MarkAttendance(Wrench_DataContract.Meeting.Meeting oMarkAttendance)
        {
            // Initialize the return variable with failiure flag
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failure;

            // Initialize the Diagnostics
            CDiagnostics oCDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oCTools = null;

            List<string> lsMessageParameters = null;
            List<string> lsSQL = null;
            List<string> lsParameters = null;
            DataSet dsParms = null;
            DataSet dsFields = null;
            // sMeetingRefNo and sLoginName start empty and are only filled by the lookups after a
            // successful execute, so the log text carries empty strings if a lookup leaves them
            // untouched.
            string sSetStatements = string.Empty, sMeetingRefNo = string.Empty, sLoginName = string.Empty;
            try
            {
                // Do the Diagnosis
                oCDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // The managers are created inside the try, so a failure while constructing them
                // becomes an Unhandled message, and the finally block still records diagnosis
                // completion.
                oDBManager = new CDBManager(ref moBaton);
                oCTools = new Wrench_Utilities.CTools(ref moBaton);

                // A null input is rejected before validation; returning here still runs the
                // finally block, so the Complete diagnosis pairs with the Start above.
                if (oMarkAttendance == null)
                {
                    //Add Message as Meeting object is null
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                                                   CEnumerator.Meeting.ObjectNull));
                    return enReturn;
                }

                //validate the Data first
                if(ValidateMarkAttendance(oMarkAttendance) == CEnumerator.ReturnCode.Failure)
                {
                    // On Failure from ValidateMarkAttendance the method returns before any
                    // statement is built, so nothing is written.
                    return enReturn;
                }

                // Statements are only collected here and executed together further down, so
                // nothing reaches ExecuteSQL if building any one of them throws.
                lsSQL = new List<string>();

                #region MarkAttendance_MEETING_HEADER

                dsParms = new DataSet();
                // The edit date is requested with TimeAccuracy.Day and, like LAST_EDITED_BY, is
                // tagged as an Update operand so both end up in the header's SET text.
                CSQLManager.MakeParm(ref dsParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date,
                    oCTools.GetDate(CEnumerator.TimeAccuracy.Day), CEnumerator.DBManager.DBOperators.Update);
                CSQLManager.MakeParm(ref dsParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VarChar,
                    moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Update);

                // The client time zone from moBaton is passed along when the parameters are turned
                // into SET text.
                sSetStatements = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParms);

                lsParameters = new List<string>();
                lsParameters.Add(sSetStatements);
                // The header statement receives the SET text first and the meeting id second; the
                // order in lsParameters has to match what MarkAttendance_MEETING_HEADER expects.
                lsParameters.Add(oMarkAttendance.meetingHeader.MEETING_ID.ToString());
                lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CEnumerator.Meeting.SQL.MarkAttendance_MEETING_HEADER, lsParameters));
                #endregion

                // A null user list is skipped and an empty one adds no statements, so a request
                // with only external invitees updates just the header and those invitees.
                if (oMarkAttendance.meetingUsers != null)
                {
                    #region MarkAttendance_MEETING_USER
                    for (int i = 0; i < oMarkAttendance.meetingUsers.Count; i++)
                    {
                        // A fresh DataSet per invitee keeps the header's edit parameters and
                        // earlier iterations out of this SET text, which holds only ATTENDED.
                        dsParms = new DataSet();
                        CSQLManager.MakeParm(ref dsParms, "ATTENDED", CEnumerator.DBManager.DataTypes.Numeric,
                         "1", CEnumerator.DBManager.DBOperators.Update);

                        sSetStatements = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParms);

                        lsParameters = new List<string>();
                        lsParameters.Add(sSetStatements);
                        lsParameters.Add(oMarkAttendance.meetingHeader.MEETING_ID.ToString());
                        // Internal invitees are matched by LOGIN_NAME, passed after the meeting
                        // id.
                        lsParameters.Add(oMarkAttendance.meetingUsers[i].LOGIN_NAME);
                        lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CEnumerator.Meeting.SQL.MarkAttendance_MEETING_USER, lsParameters));
                        //Add Email Sent flag
                        lsParameters = new List<string>();
                        // Each internal user gets a second statement with no SET text, only
                        // meeting id and login name, so marking two users adds four statements
                        // here; external invitees get no such statement.
                        lsParameters.Add(oMarkAttendance.meetingHeader.MEETING_ID.ToString());
                        lsParameters.Add(oMarkAttendance.meetingUsers[i].LOGIN_NAME);
                        lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CEnumerator.Meeting.SQL.MarkAttendance_MEETING_USER_EMAIL_SENT, lsParameters));
                    }
                    #endregion
                }

                // External invitees are keyed by EXTERNAL_EMAIL_ID instead of a login name.
                if (oMarkAttendance.meetingExternalUsers != null)
                {
                    #region MarkAttendance_MEETING_EXTERNAL_USER
                    for (int i = 0; i < oMarkAttendance.meetingExternalUsers.Count; i++)
                    {
                        dsParms = new DataSet();
                        CSQLManager.MakeParm(ref dsParms, "ATTENDED", CEnumerator.DBManager.DataTypes.Numeric,
                         "1", CEnumerator.DBManager.DBOperators.Update);

                        sSetStatements = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParms);

                        lsParameters = new List<string>();
                        lsParameters.Add(sSetStatements);
                        lsParameters.Add(oMarkAttendance.meetingHeader.MEETING_ID.ToString());
                        lsParameters.Add(oMarkAttendance.meetingExternalUsers[i].EXTERNAL_EMAIL_ID);
                        lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CEnumerator.Meeting.SQL.MarkAttendance_MEETING_EXTERNAL_USER, lsParameters));
                    }
                    #endregion
                }

                // lsSQL always holds the header statement by now, so the count check never stops
                // execution and the outcome rests on ExecuteSQL alone. For example, two internal
                // users and one external invitee give 1 + 2×2 + 1 = 6 statements.
                if (lsSQL.Count > 0 && oDBManager.ExecuteSQL(lsSQL) == CEnumerator.ReturnCode.Success)
                {
                    // Success is set before the lookups and the log call, so an exception from
                    // them reaches the catch and adds an Unhandled message while the method still
                    // returns Success.
                    enReturn = CEnumerator.ReturnCode.Success;
                    dsFields = new DataSet();
                    // The meeting id is the key for reading MEETING_REF_NO from MEETING_HEADER; a
                    // separate DataSet holds the LOGIN_NAME key for the USER_MSTR lookup below.
                    CSQLManager.MakeParm(ref dsFields, "MEETING_ID", CEnumerator.DBManager.DataTypes.Numeric,
                                            oMarkAttendance.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Update);

                    oDBManager.GetFieldValue<string>("MEETING_HEADER", "MEETING_REF_NO", ref sMeetingRefNo, dsFields);
                    dsFields = new DataSet();
                    CSQLManager.MakeParm(ref dsFields, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.VarChar, moBaton.msLoginName,
                    CEnumerator.DBManager.DBOperators.Update);

                    // The name read from USER_MSTR belongs to the logged-in caller, not to the
                    // invitees, so the log records who made the change.
                    oDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sLoginName, dsFields);
                    
                    // Convert.ToInt32 throws for a meeting id it cannot fit into an int; that
                    // exception also reaches the catch after Success has been set.
                    LogOperation(CEnumerator.Meeting.Operations.User_Attendance_Mark,
                                 Convert.ToInt32(oMarkAttendance.meetingHeader.MEETING_ID),
                                 "Meeting '" + sMeetingRefNo + "' attendance is marked by " + sLoginName + ".");
                }
            }
            catch (Exception err)
            {
                //add the error message to baton
                lsMessageParameters = new List<string>();
                //Add Error Message
                lsMessageParameters.Add(err.Message);
                // Any exception ends here, including one from a null meetingHeader or a null entry
                // in a user list. Its text becomes the parameter of the Unhandled message, and
                // enReturn keeps whatever value it already had.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                                                CEnumerator.Meeting.Unhandled,
                                                forParams: lsMessageParameters));
            }
            finally
            {
                // Do the Diagnosis
                oCDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Complete);
                // The finally block runs on every exit from the try, including the early returns
                // for null input and failed validation.
                oCDiagnostic = null;

                // Destructor
                oDBManager = null;
                lsSQL = null;
                lsParameters = null;
                dsFields = null;
                lsMessageParameters = null;
                dsParms = null;
                oCTools = null;
            }
            return enReturn;
        }

        /// <summary>
        /// Method to Validate Un Mark User Attendance
        /// </summary>
        /// <param name="oUnMarkAttendance"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ValidateUnMarkAttendance(Wrench_DataContract.Meeting.Meeting oUnMarkAttendance)
        {
            CDiagnostics oCDiagnostic = new CDiagnostics(ref moBaton);

            // Initialize the return variable with failiure flag
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failure;

            CDBManager oDBManager = null;

            List<string> lsMessageParameters = null;
            List<string> lsParameters = null;
            DataSet dsResult = null;
            DataSet dsLoginUser = null;
            DataRow[] drUsers = null;
            DataSet dsUsers = null;

            // bStatus collects the result of every check, so the caller receives all applicable
            // messages at once. iStatus starts at -1, but TryParse always overwrites it and sets 0
            // when STATUS is not a number.
            bool bStatus = true;
            int iStatus = -1;
            try
            {

                // Do the Diagnosis
                oCDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);
                // Null input returns Failure at once; a non-null object with a null meetingHeader
                // instead throws at the next statement and is reported as Unhandled.
                if (oUnMarkAttendance == null)
                {
                    //Add Message as Meeting object is null
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                                                   CEnumerator.Meeting.ObjectNull));
                    return enReturn;
                }

                lsParameters = new List<string>();
                lsParameters.Add(oUnMarkAttendance.meetingHeader.MEETING_ID.ToString());

                dsResult = new DataSet();
                // The DataSet created on the line above is replaced by GetData's result, so the
                // null check below covers GetData returning nothing.
                dsResult = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CEnumerator.Meeting.SQL.GetMeetingByID, lsParameters), false);
                // Every other check sits inside this branch. If the meeting id returns no rows,
                // only MEETING_NOT_AVAILABLE is added, and the status, access and invitee checks
                // are skipped.
                if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                {
                    // STATUS is read from the first row only.
                    int.TryParse(dsResult.Tables[0].Rows[0]["STATUS"].ToString(), out iStatus);

                    // Only a meeting in Created status may have attendance unmarked; any other
                    // status adds a message but does not stop the checks that follow.
                    if(iStatus != (int)CEnumerator.Meeting.MeetingStatus.Created)
                    {
                        //Add Meeting cannot be un marked message
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                                                    CEnumerator.Meeting.MeetingCannotBeUnMarked));
                        bStatus = false;
                    }

                    //Get Meeting Header that is accessible for the Login User
                    lsParameters = new List<string>();
                    lsParameters.Add(oUnMarkAttendance.meetingHeader.MEETING_ID.ToString());
                    lsParameters.Add(moBaton.msLoginName);

                    dsLoginUser = new DataSet();
                    // The query takes the meeting id and the caller's login name; no rows means
                    // the caller cannot reach this meeting, which fails validation independently
                    // of the status check.
                    dsLoginUser = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CEnumerator.Meeting.SQL.GetMeetingByIDAndUser, lsParameters), false);
                    if (dsLoginUser == null || dsLoginUser.Tables.Count < 1
                        || dsLoginUser.Tables[0].Rows.Count < 1)
                    {
                        //Add Message User Not Authorized
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                                                       CEnumerator.Meeting.USER_NOT_AUTHORIZED));
                        bStatus = false;
                    }

                    // Invitee checks run only when the request names users; a null or empty list
                    // skips them.
                    if (oUnMarkAttendance.meetingUsers != null
                        && oUnMarkAttendance.meetingUsers.Count > 0)
                    {
                        //check User is  invitee
                        lsParameters = new List<string>();
                        lsParameters.Add(oUnMarkAttendance.meetingHeader.MEETING_ID.ToString());

                        dsUsers = new DataSet();
                        // All users of the meeting are fetched once, and each requested login name
                        // is looked up in memory with DataTable.Select.
                        dsUsers = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CEnumerator.Meeting.SQL.GetMeetingUsers, lsParameters), false);
                        if (dsUsers != null && dsUsers.Tables.Count > 0
                            && dsUsers.Tables[0].Rows.Count > 0)
                        {
                            for(int i = 0;i < oUnMarkAttendance.meetingUsers.Count;i++)
                            {
                                // Single quotes are doubled so a name such as ab'c becomes the
                                // filter LOGIN_NAME='ab''c' and does not break the expression; a
                                // null name is matched as an empty string rather than throwing.
                                drUsers = dsUsers.Tables[0].Select("LOGIN_NAME" + "=" + "'" + (oUnMarkAttendance.meetingUsers[i].LOGIN_NAME ?? string.Empty).Replace("'", "''") + "'");
                                if (drUsers == null || drUsers.Length == 0)
                                {
                                    //Add No Access message
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                                        CEnumerator.Meeting.MEETING_NO_ACCESS));
                                    bStatus = false;
                                    // The loop stops at the first unmatched user, so at most one
                                    // MEETING_NO_ACCESS message is added per list; with users A,
                                    // X, B where X is not invited, B is never checked.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            //Add No Access message
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                                CEnumerator.Meeting.MEETING_NO_ACCESS));
                            // A meeting with no user rows fails the whole requested list with a
                            // single message.
                            bStatus = false;
                        }
                    }


                    if (oUnMarkAttendance.meetingExternalUsers != null
                        && oUnMarkAttendance.meetingExternalUsers.Count > 0)
                    {
                        //check User is  invitee
                        lsParameters = new List<string>();
                        lsParameters.Add(oUnMarkAttendance.meetingHeader.MEETING_ID.ToString());

                        dsUsers = new DataSet();
                        // Only EXTERNAL_EMAIL_ID is used by the lookup below, and that column name
                        // is what is passed to FilterFields along with the statement.
                        dsUsers = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MEETING,
                            (int)CEnumerator.Meeting.SQL.GetMeetingExternalUsers, lsParameters)
                            ,"EXTERNAL_EMAIL_ID"), false);

                        if (dsUsers != null && dsUsers.Tables.Count > 0
                            && dsUsers.Tables[0].Rows.Count > 0)
                        {
                            for (int i = 0; i < oUnMarkAttendance.meetingExternalUsers.Count; i++)
                            {
                                // The same quoting rule applies as for login names: embedded
                                // single quotes are doubled, and a null email id is compared as an
                                // empty string.
                                drUsers = dsUsers.Tables[0].Select("EXTERNAL_EMAIL_ID" + "="
                                    + "'" + (oUnMarkAttendance.meetingExternalUsers[i].EXTERNAL_EMAIL_ID ?? string.Empty).Replace("'", "''") + "'");
                                if (drUsers == null || drUsers.Length == 0)
                                {
                                    //Add No Access message
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                                        131));
                                    bStatus = false;
                                    // As with internal users, only the first unmatched external
                                    // invitee is reported.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            //Add No Access message
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                                131));
                            bStatus = false;
                        }
                    }

                }
                else
                {
                    //Add Meeting not available message
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                                                    CEnumerator.Meeting.MEETING_NOT_AVAILABLE));
                    bStatus = false;
                }
                // One failed check is enough to leave Failure; a Created meeting the caller can
                // reach still fails if a single external email is not among its invitees.
                if (bStatus)
                {
                    enReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception err)
            {
                //add the error message to baton
                lsMessageParameters = new List<string>();
                //Add Error Message
                lsMessageParameters.Add(err.Message);
                // The exception text becomes the message parameter, and enReturn stays Failure
                // because Success is only set after all checks have passed.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                                                CEnumerator.Meeting.Unhandled,
                                                forParams: lsMessageParameters));
            }
            finally
            {
                // Do the Diagnosis
                oCDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Complete);
                oCDiagnostic = null;

                // Destructor
                oDBManager = null;
                lsMessageParameters = null;
                lsParameters = null;
                dsResult = null;
                dsLoginUser = null;
                drUsers = null;
                dsUsers = null;
            }
            return enReturn;
        }

        /// <summary>
        /// Method to Un Mark User Attendance
        /// </summary>
        /// <param name="oUnMarkAttendance"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode UnMarkAttendance(Wrench_DataContract.Meeting.Meeting oUnMarkAttendance)
        {
            // Initialize the return variable with failiure flag
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failure;

            // Initialize the Diagnostics
            CDiagnostics oCDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oCTools = null;

            List<string> lsMessageParameters = null;
            List<string> lsSQL = null;
            List<string> lsParameters = null;
            DataSet dsParms = null;
            DataSet dsFields = null;
            string sSetStatements = string.Empty, sMeetingRefNo = string.Empty, sLoginName = string.Empty;
            try
            {
                // Do the Diagnosis
                oCDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // As in MarkAttendance, the managers are built inside the try, so construction
                // failures are reported as Unhandled messages.
                oDBManager = new CDBManager(ref moBaton);
                oCTools = new Wrench_Utilities.CTools(ref moBaton);

                if (oUnMarkAttendance == null)
                {
                    //Add Message as Meeting object is null
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                                                   CEnumerator.Meeting.ObjectNull));
                    // Returning here still passes through the finally block, so the diagnosis is
                    // completed.
                    return enReturn;
                }
                //validate the Data first
                if (ValidateUnMarkAttendance(oUnMarkAttendance) == CEnumerator.ReturnCode.Failure)
                {
                    // A Failure from ValidateUnMarkAttendance stops here with its messages already
                    // on moBaton. Nothing is written for a meeting that is missing, not in Created
                    // status, not reachable by the caller, or that lacks a named invitee.
                    return enReturn;
                }

                // Unmarking reuses the same header and per-invitee statement ids as
                // MarkAttendance; only the ATTENDED value differs.
                lsSQL = new List<string>();

                #region MarkAttendance_MEETING_HEADER

                dsParms = new DataSet();
                CSQLManager.MakeParm(ref dsParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date,
                    oCTools.GetDate(CEnumerator.TimeAccuracy.Day), CEnumerator.DBManager.DBOperators.Update);
                CSQLManager.MakeParm(ref dsParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VarChar,
                    moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Update);

                sSetStatements = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParms);

                lsParameters = new List<string>();
                lsParameters.Add(sSetStatements);
                lsParameters.Add(oUnMarkAttendance.meetingHeader.MEETING_ID.ToString());
                // The header is stamped with editor and date even when the request names no
                // invitees.
                lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CEnumerator.Meeting.SQL.MarkAttendance_MEETING_HEADER, lsParameters));
                #endregion

                if (oUnMarkAttendance.meetingUsers != null)
                {
                    #region MarkAttendance_MEETING_USER
                    for (int i = 0; i < oUnMarkAttendance.meetingUsers.Count; i++)
                    {
                        dsParms = new DataSet();
                        // ATTENDED is set to 0 here, the reverse of the 1 written by
                        // MarkAttendance.
                        CSQLManager.MakeParm(ref dsParms, "ATTENDED", CEnumerator.DBManager.DataTypes.Numeric,
                         "0", CEnumerator.DBManager.DBOperators.Update);

                        sSetStatements = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParms);

                        lsParameters = new List<string>();
                        lsParameters.Add(sSetStatements);
                        lsParameters.Add(oUnMarkAttendance.meetingHeader.MEETING_ID.ToString());
                        lsParameters.Add(oUnMarkAttendance.meetingUsers[i].LOGIN_NAME);
                        // Unlike marking, no email-sent statement follows, so two internal users
                        // and one external invitee give 1 + 2 + 1 = 4 statements.
                        lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CEnumerator.Meeting.SQL.MarkAttendance_MEETING_USER, lsParameters));
                    }
                    #endregion
                }
                if (oUnMarkAttendance.meetingExternalUsers != null)
                {
                    #region MarkAttendance_MEETING_EXTERNAL_USER
                    for (int i = 0; i < oUnMarkAttendance.meetingExternalUsers.Count; i++)
                    {
                        dsParms = new DataSet();
                        CSQLManager.MakeParm(ref dsParms, "ATTENDED", CEnumerator.DBManager.DataTypes.Numeric,
                         "0", CEnumerator.DBManager.DBOperators.Update);

                        sSetStatements = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParms);

                        lsParameters = new List<string>();
                        lsParameters.Add(sSetStatements);
                        lsParameters.Add(oUnMarkAttendance.meetingHeader.MEETING_ID.ToString());
                        // External invitees are matched by EXTERNAL_EMAIL_ID, the same key the
                        // validation checked against the meeting's external invitee list.
                        lsParameters.Add(oUnMarkAttendance.meetingExternalUsers[i].EXTERNAL_EMAIL_ID);
                        lsSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, (int)CEnumerator.Meeting.SQL.MarkAttendance_MEETING_EXTERNAL_USER, lsParameters));
                    }
                    #endregion
                }
                // The list always holds the header statement, so success rests on ExecuteSQL
                // alone.
                if (lsSQL.Count > 0 && oDBManager.ExecuteSQL(lsSQL) == CEnumerator.ReturnCode.Success)
                {
                    // As in MarkAttendance, the result is already Success before the lookups and
                    // the log call, so an exception there adds an Unhandled message without
                    // changing the return value.
                    enReturn = CEnumerator.ReturnCode.Success;
                    dsFields = new DataSet();
                    CSQLManager.MakeParm(ref dsFields, "MEETING_ID", CEnumerator.DBManager.DataTypes.Numeric,
                                            oUnMarkAttendance.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Update);

                    oDBManager.GetFieldValue<string>("MEETING_HEADER", "MEETING_REF_NO", ref sMeetingRefNo, dsFields);
                    dsFields = new DataSet();
                    CSQLManager.MakeParm(ref dsFields, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.VarChar, moBaton.msLoginName,
                    CEnumerator.DBManager.DBOperators.Update);

                    oDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sLoginName, dsFields);

                    // The log entry uses User_Attendance_Unmark with the meeting reference number
                    // and the caller's user name read above.
                    LogOperation(CEnumerator.Meeting.Operations.User_Attendance_Unmark,
                                 Convert.ToInt32(oUnMarkAttendance.meetingHeader.MEETING_ID),
                                 "Meeting '" + sMeetingRefNo + "' attendance is unmarked by " + sLoginName + ".");
                }
            }
            catch (Exception err)
            {
                //add the error message to baton
                lsMessageParameters = new List<string>();
                //Add Error Message
                lsMessageParameters.Add(err.Message);
                // Exceptions from building statements, executing them or logging all end here as
                // an Unhandled message carrying the exception text.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING,
                                                CEnumerator.Meeting.Unhandled,
                                                forParams: lsMessageParameters));
            }
            finally
            {
                // Do the Diagnosis
                oCDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Complete);
                // The finally block completes the diagnosis on every exit path, including both
                // early returns.
                oCDiagnostic = null;

                // Destructor
                oDBManager = null;
                lsSQL = null;
                lsParameters = null;
                dsFields = null;
                lsMessageParameters = null;
                dsParms = null;
                oCTools = null;
            }
            return enReturn;
        }

        #endregion
    }
}
