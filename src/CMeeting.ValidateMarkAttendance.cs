/*
 * Validates and performs a meeting decline for the logged-in user, and validates an
 * attendance-marking request. Queries are built by CSQLManager from Meeting-module SQL indexes and
 * run by CDBManager. Each method reads the caller's identity from moBaton.msLoginName and reports
 * each failed rule by appending a numbered Meeting-module message to moBaton.Messages rather than
 * throwing. MeetingDecline calls ValidateMeetingDecline first and writes nothing unless it passes;
 * it then sends the meeting-row and user-row updates to one ExecuteSQL call and logs the
 * operation. The validators return Success only when no check fails, and SystemError otherwise,
 * including on any caught exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using Wrench_DataContract.Meeting;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMeeting
    {
        /// <summary>
        /// validate meeting decline request
        /// </summary>
        /// <param name="oMeetingDecline"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ValidateMeetingDecline(Wrench_DataContract.Meeting.Meeting oMeetingDecline)
        {
            // Diagnostics start inside the try and stop in the finally, so the stop also runs on
            // the early return for a null request.
            CDiagnostics vobjDiag = new CDiagnostics(ref moBaton);
            // Starts as SystemError and changes only at the very end, when every check passed, so
            // any early return or exception reports failure.
            CEnumerator.ReturnCode lsRetCode = CEnumerator.ReturnCode.SystemError;
            CDBManager loDBManager = null;
            List<string> strFailedReasons = null;
            List<string> loStringsForParamsSQL = null;
            List<string> pSQLs = null;
            DataSet poData = null;
            DataRow[] arrFilteredRows = null;
            // Each failing check clears this flag instead of returning at once. All checks
            // therefore run, and one call can add several messages, for example both 171 and 114.
            bool isInDecline = true;
            // Both start at -1 so an unread value matches no status. int.TryParse sets them to 0
            // when the column text is not a number.
            int meetingStatus = -1;
            int userAttended = -1;

            try
            {
                vobjDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                loDBManager = new CDBManager(ref moBaton);

                //VALIDATIONS

                //validate request is not null
                if (oMeetingDecline == null)
                {
                    // A null request gets message 2 and returns SystemError before any query is
                    // built.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 2));
                    return lsRetCode;
                }

                //Create new list
                pSQLs = new List<string>();
                loStringsForParamsSQL = new List<string>();

                // The meeting ID is the only parameter, and both queries below share it.
                loStringsForParamsSQL.Add(oMeetingDecline.meetingHeader.MEETING_ID.ToString());

                //Get SQLs
                pSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.SQLIndex.GetMeetingByIDDecline, loStringsForParamsSQL));
                // Both statements go to one GetData call. The code reads Tables[0] as the meeting
                // row and Tables[1] as the meeting's users.
                pSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.SQLIndex.GetMeetingByUsers, loStringsForParamsSQL));

                //Create a new dataset
                poData = new DataSet();
                poData = loDBManager.GetData(pSQLs, false);

                //check data records exists or not
                if ((poData != null) && (poData.Tables.Count > 0) && (poData.Tables[0].Rows.Count > 0))
                {
                    // Only the first meeting row is read. An empty or non-numeric STATUS parses to
                    // 0, which fails the check below.
                    int.TryParse(poData.Tables[0].Rows[0]["STATUS"].ToString(), out meetingStatus);
                    // Only status 1 can be declined. Any other value adds message 171, but the
                    // later checks still run.
                    if (meetingStatus != 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 171));
                        isInDecline = false;
                    }

                    //check attendee found
                    if (poData.Tables[1].Rows.Count > 0)
                    {
                        //check logged in user already accepted/cancelled
                        arrFilteredRows = poData.Tables[1].Select("LOGIN_NAME = '" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "'");
                        // Single quotes are doubled for the DataTable filter, so a login such as
                        // O'Neil becomes 'O''Neil'. A null login name is matched as an empty
                        // string. Only the first matching row is used.
                        if ((arrFilteredRows != null) && (arrFilteredRows.Length != 0))
                        {
                            // If ATTENDED is not numeric, userAttended becomes 0 and cannot equal
                            // Acknowledged.
                            int.TryParse(arrFilteredRows[0]["ATTENDED"].ToString(), out userAttended);
                            // A user already marked Acknowledged cannot decline, which adds
                            // message 114.
                            if (userAttended == (int)Wrench_Shared.CEnumerator.Acknowledge.Acknowledged)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 114));
                                isInDecline = false;
                            }
                        }
                        else
                        {
                            // The caller has no row among the meeting's users, so message 66 is
                            // added.
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 66));
                            isInDecline = false;
                        }

                        //check logged in user is organizer
                        if (meetingStatus == (int)Wrench_Shared.CEnumerator.Meeting.MeetingStatus.Planning)
                        {
                            // The organizer rule applies only in Planning status. This filter
                            // counts accepted organizers other than the caller, and the caller can
                            // be blocked only when there are none.
                            if ((poData.Tables[1].Select("LOGIN_NAME <> " + "'" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "'" + " AND USER_TYPE =" + (int)Wrench_Shared.CEnumerator.Meeting.MeetingUserType.Organizer + " AND STATUS =" + (int)CEnumerator.Meeting.MeetingUserStatus.Accepted)).Length < 1)
                            {
                                // If the caller is the sole accepted organizer, declining is
                                // refused with message 124. An organizer who shares the role with
                                // another accepted organizer may decline.
                                if ((poData.Tables[1].Select("LOGIN_NAME = " + "'" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "'" + " AND USER_TYPE =" + (int)Wrench_Shared.CEnumerator.Meeting.MeetingUserType.Organizer + " AND STATUS =" + (int)CEnumerator.Meeting.MeetingUserStatus.Accepted)).Length != 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 124));
                                    isInDecline = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // No meeting row exists for the ID, so message 19 is added. The user checks
                    // are skipped because they sit inside the found branch.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 19));
                    isInDecline = false;
                }

                // Success requires that every check above left the flag true.
                if (isInDecline)
                {
                    lsRetCode = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception lo_ex)
            {
                // Any exception, including one from the queries, becomes message 1 carrying the
                // exception text. lsRetCode is still SystemError at that point, so that is what
                // the method returns.
                strFailedReasons = new List<string>();
                strFailedReasons.Add(lo_ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 1, strFailedReasons));
            }
            finally
            {
                // Runs on every exit path, including the early null return.
                vobjDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                vobjDiag = null;
                loDBManager = null;
                strFailedReasons = null;
                poData = null;
                loStringsForParamsSQL = null;
                pSQLs = null;
                arrFilteredRows = null;
            }

            return lsRetCode;
        }

        /// <summary>
        /// decline meeting request
        /// </summary>
        /// <param name="oMeetingDecline"></param>
        /// <returns></returns>
        public Wrench_Shared.CEnumerator.ReturnCode MeetingDecline(Wrench_DataContract.Meeting.Meeting oMeetingDecline)
        {
            // Set to Success only after the update batch executes successfully; every other path
            // returns SystemError.
            CEnumerator.ReturnCode lsRetCode = CEnumerator.ReturnCode.SystemError;
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = null;
            List<string> pSQLs = null;
            List<string> strParmsForSQL = null;
            DataSet loDataParmSetField = null;
            DataSet poData = null;
            CTools loTools = null;
            List<string> strFailedReasons = null;
            string lsStatement = string.Empty;
            string lsMeetingRefNo = string.Empty;
            string lsUserName = string.Empty;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                loDBManager = new CDBManager(ref moBaton);
                // CTools supplies the second-accuracy timestamps written to LAST_EDITED_ON and
                // ACKNOWLEDGE_ON.
                loTools = new CTools(ref moBaton);

                //VALIDATIONS
                //validate request is not null
                if (oMeetingDecline == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 2));
                    return lsRetCode;
                }

                // ValidateMeetingDecline returns only Success or SystemError, so this stops on any
                // failed rule. The messages explaining why were already added to moBaton.Messages
                // by the validator.
                if (ValidateMeetingDecline(oMeetingDecline) == CEnumerator.ReturnCode.SystemError)
                    return lsRetCode;

                //Create a new list of string
                pSQLs = new List<string>();
                //create a dataset
                loDataParmSetField = new DataSet();

                //add LAST_EDITED_ON parameter in the dataset
                CSQLManager.MakeParm(ref loDataParmSetField, "LAST_EDITED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.Date, loTools.GetDate(CEnumerator.TimeAccuracy.Second, false), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
                //add LAST_EDITED_BY parameter in the dataset
                CSQLManager.MakeParm(ref loDataParmSetField, "LAST_EDITED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
                //get SET clause using dataset you have created
                lsStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDataParmSetField);

                //create new list
                strParmsForSQL = new List<string>();
                // Parameters go in list order: the SET clause with LAST_EDITED_ON and
                // LAST_EDITED_BY first, then the meeting ID, for the UpdateMeetingStaus statement.
                strParmsForSQL.Add(lsStatement);
                strParmsForSQL.Add(oMeetingDecline.meetingHeader.MEETING_ID.ToString());

                //Get SQLs
                pSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.SQLIndex.UpdateMeetingStaus, strParmsForSQL));

                //create a dataset
                loDataParmSetField = new DataSet();

                //add STATUS parameter in the dataset
                CSQLManager.MakeParm(ref loDataParmSetField, "STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, ((int)CEnumerator.Meeting.MeetingUserStatus.Declined).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
                //add ACKNOWLEDGE_ON parameter in the dataset
                CSQLManager.MakeParm(ref loDataParmSetField, "ACKNOWLEDGE_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.Date, loTools.GetDate(CEnumerator.TimeAccuracy.Second, false), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
                //get SET clause using dataset you have created
                lsStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDataParmSetField);

                //create new list
                strParmsForSQL = new List<string>();
                // A fresh DataSet and list make this SET clause hold only STATUS (Declined) and
                // ACKNOWLEDGE_ON. The meeting ID and the caller's login name follow as parameters,
                // which tie UpdateUserStatus to the caller's own invitation row.
                strParmsForSQL.Add(lsStatement);
                strParmsForSQL.Add(oMeetingDecline.meetingHeader.MEETING_ID.ToString());
                //add parameter
                strParmsForSQL.Add(moBaton.msLoginName);

                //Get SQLs
                pSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.SQLIndex.UpdateUserStatus, strParmsForSQL));

                if (pSQLs.Count > 0)
                {
                    // Both updates are passed to ExecuteSQL together. A non-Success return leaves
                    // lsRetCode as SystemError and skips the lookups and logging below.
                    if (loDBManager.ExecuteSQL(pSQLs) == CEnumerator.ReturnCode.Success)
                    {
                        // Success is set before the lookups and the log call. An exception thrown
                        // by any of them therefore still returns Success while adding message 1.
                        lsRetCode = CEnumerator.ReturnCode.Success;

                        // Each lookup gets its own parameter DataSet. MEETING_ID selects
                        // MEETING_REF_NO from MEETING_HEADER, and LOGIN_NAME below selects
                        // USER_NAME from USER_MSTR; both values only feed the log text.
                        poData = new DataSet();
                        //SQL parameters
                        CSQLManager.MakeParm(ref poData, "MEETING_ID", CEnumerator.DBManager.DataTypes.Text, oMeetingDecline.meetingHeader.MEETING_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
                        //get data
                        loDBManager.GetFieldValue<string>("MEETING_HEADER", "MEETING_REF_NO", ref lsMeetingRefNo, poData);

                        poData = new DataSet();
                        //SQL parameters
                        CSQLManager.MakeParm(ref poData, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.Assign);
                        //get data
                        loDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref lsUserName, poData);

                        // Logged under the Declined operation with the meeting ID converted to
                        // int. With reference R-7 and user Ann, the text reads: Meeting 'R-7'
                        // invitee 'Ann' respond against the meeting request.
                        LogOperation(CEnumerator.Meeting.Operations.Declined, Convert.ToInt32(oMeetingDecline.meetingHeader.MEETING_ID), "Meeting '" + lsMeetingRefNo + "' invitee '" + lsUserName + "'" + " respond against the meeting request.");

                    }
                }

            }
            catch (Exception lo_ex)
            {
                // An exception adds message 1 with its text. The result is SystemError unless the
                // update batch had already succeeded.
                strFailedReasons = new List<string>();
                strFailedReasons.Add(lo_ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 1, strFailedReasons));
            }
            finally
            {
                // Stops diagnostics on every exit path, including both early returns.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                loDiagnostics = null;
                loDBManager = null;
                pSQLs = null;
                strParmsForSQL = null;
                poData = null;
                loTools = null;
                strFailedReasons = null;
                loDataParmSetField = null;
            }

            return lsRetCode;
        }

        /// <summary>
        /// Checks that an attendance request targets an existing meeting in status 1, that the
        /// caller belongs to that meeting, and that every listed internal and external user is on
        /// it. Returns Success only if all checks pass; otherwise it returns SystemError with the
        /// reasons in moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode ValidateMarkAttendance(Wrench_DataContract.Meeting.Meeting oMarkAttendance)
        {
            CDiagnostics vobjDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lsRetCode = CEnumerator.ReturnCode.SystemError;
            CDBManager loDBManager = null;
            List<string> strFailedReasons = null;
            List<string> strParmsForSQL = null;
            DataSet poData = null;
            DataSet poDataNew = null;
            DataRow[] arrFilteredRows = null;
            // Each failing check clears this flag, so the remaining checks still run and add their
            // own messages.
            bool isAttendanceMark = true;
            int meetingStatus = -1;

            try
            {
                vobjDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                loDBManager = new CDBManager(ref moBaton);

                //VALIDATIONS

                //validate request is not null
                if (oMarkAttendance == null)
                {
                    // A null request adds message 2 and returns SystemError without querying.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 2));
                    return lsRetCode;
                }

                //Create new list
                strParmsForSQL = new List<string>();
                strParmsForSQL.Add(oMarkAttendance.meetingHeader.MEETING_ID.ToString());

                poData = new DataSet();
                // This meeting lookup uses its own SQL index and reads a single result table,
                // unlike the two-statement batch in the decline validator.
                poData = loDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.SQLIndex.GetMeetingByIDMarkAttendance, strParmsForSQL), false);
                //check data records exists or not
                if ((poData != null) && (poData.Tables.Count > 0) && (poData.Tables[0].Rows.Count > 0))
                {
                    // A non-numeric STATUS parses to 0 and fails the next check.
                    int.TryParse(poData.Tables[0].Rows[0]["STATUS"].ToString(), out meetingStatus);
                    // Only status 1 allows attendance marking; any other status adds message 172.
                    if (meetingStatus != 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 172));
                        isAttendanceMark = false;
                    }

                    //Create new list
                    strParmsForSQL = new List<string>();
                    strParmsForSQL.Add(oMarkAttendance.meetingHeader.MEETING_ID.ToString());
                    // The caller's login name is the second parameter, so FindUserInMeeting looks
                    // for the caller in this meeting.
                    strParmsForSQL.Add(moBaton.msLoginName);

                    poDataNew = new DataSet();
                    poDataNew = loDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.SQLIndex.FindUserInMeeting, strParmsForSQL), false);
                    // A missing DataSet, table or row each mean the caller is not part of the
                    // meeting, and message 60 is added.
                    if ((poDataNew == null) || (poDataNew.Tables.Count < 1) || (poDataNew.Tables[0].Rows.Count < 1))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 60));
                        isAttendanceMark = false;
                    }

                    //check users
                    if (oMarkAttendance.meetingUsers != null && oMarkAttendance.meetingUsers.Count > 0)
                    {
                        //Create new list
                        strParmsForSQL = new List<string>();
                        strParmsForSQL.Add(oMarkAttendance.meetingHeader.MEETING_ID.ToString());

                        poDataNew = new DataSet();
                        // poDataNew is reused for each lookup in this method, so each query
                        // replaces the previous result.
                        poDataNew = loDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.SQLIndex.GetMeetingUsers, strParmsForSQL), false);
                        if ((poDataNew != null) && (poDataNew.Tables.Count > 0) && (poDataNew.Tables[0].Rows.Count > 0))
                        {
                            for (int i = 0; i < oMarkAttendance.meetingUsers.Count; i++)
                            {
                                // Each requested LOGIN_NAME is matched against the meeting's user
                                // rows, with single quotes doubled for the filter expression. A
                                // null name is matched as an empty string.
                                arrFilteredRows = poDataNew.Tables[0].Select("LOGIN_NAME=" + "'" + (oMarkAttendance.meetingUsers[i].LOGIN_NAME ?? string.Empty).Replace("'", "''") + "'");
                                if ((arrFilteredRows == null) || (arrFilteredRows.Length == 0))
                                {
                                    // Message 53 is added once, for the first unknown user, and
                                    // the break ends the loop. For users A, X and Y where X and Y
                                    // are absent, only X triggers 53.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 53));
                                    isAttendanceMark = false;
                                    break;                                  
                                }
                            }
                        }
                    }

                    //check external users
                    if (oMarkAttendance.meetingExternalUsers != null && oMarkAttendance.meetingExternalUsers.Count > 0)
                    {
                        //Create new list
                        strParmsForSQL = new List<string>();
                        strParmsForSQL.Add(oMarkAttendance.meetingHeader.MEETING_ID.ToString());

                        poDataNew = new DataSet();
                        // The external-user SQL passes through FilterFields with
                        // EXTERNAL_EMAIL_ID, the one column the match below reads.
                        poDataNew = loDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.SQLIndex.GetMeetingExternalUsers, strParmsForSQL), "EXTERNAL_EMAIL_ID"), false);
                        if ((poDataNew != null) && (poDataNew.Tables.Count > 0) && (poDataNew.Tables[0].Rows.Count > 0))
                        {
                            for (int i = 0; i < oMarkAttendance.meetingExternalUsers.Count; i++)
                            {
                                // External users are matched the same way, by EXTERNAL_EMAIL_ID.
                                // The loop stops at the first address not found and adds message
                                // 131.
                                arrFilteredRows = poDataNew.Tables[0].Select("EXTERNAL_EMAIL_ID=" + "'" + (oMarkAttendance.meetingExternalUsers[i].EXTERNAL_EMAIL_ID ?? string.Empty).Replace("'", "''") + "'");
                                if ((arrFilteredRows == null) || (arrFilteredRows.Length == 0))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 131));
                                    isAttendanceMark = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // When the meeting has no external user rows, no supplied external
                            // user can match, so message 131 is added.
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 131));
                            isAttendanceMark = false;
                        }
                    }
                }
                else
                {
                    // No meeting row exists for the ID, so message 19 is added. The caller and
                    // user checks are skipped.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 19));
                    isAttendanceMark = false;
                }


                // Success only if no check cleared the flag.
                if (isAttendanceMark)
                {
                    lsRetCode = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception lo_ex)
            {
                strFailedReasons = new List<string>();
                strFailedReasons.Add(lo_ex.Message);
                // Exceptions become message 1 with the exception text, and the method returns
                // SystemError.
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Meeting, 1, strFailedReasons));
            }
            finally
            {
                // Runs on every exit, including the early null return.
                vobjDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                vobjDiag = null;
                loDBManager = null;
                strFailedReasons = null;
                strParmsForSQL = null;
                poData = null;
                poDataNew = null;
                arrFilteredRows = null;
            }

            return lsRetCode;
        }
    }
}
