/*
 * Decides whether a set of meeting minutes may be deleted or completed by the current user. It
 * reads statuses from the database through CDBManager, using parameters or SQL built by
 * CSQLManager. Both validators share the moBaton context: they read the login or guest identity
 * from it and add every failure as a message to moBaton.Messages. Each returns SUCEEDED only when
 * no check failed; otherwise it returns the value it started with. Delete validation runs one
 * lookup at a time. Complete validation reads the minutes row once, then sends two queries in one
 * batch. Exceptions become a generic error message, and diagnosis calls mark the start (AAA) and
 * end (ZZZ) of each run.
 */
#region "using"

using System;
using Wrench_Shared;
using Wrench_Utilities;
using System.Collections.Generic;
using System.Data;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_DataContract.Meeting;
using Newtonsoft.Json;

#endregion

//------------------------------------------------------------------------
//CMeeting  Class
//------------------------------------------------------------------------

/// <summary>
/// This class contains Meeting operations.
/// </summary>
namespace PelvaNix
{
    public partial class CMeeting
    {
        #region validation

        #region validate delete minutes

        /// <summary>
        /// This method is used to Validate Delete Minutes
        /// </summary>
        /// <param name="oDeleteMinute"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ValidateDeleteMinutes(Minute oDeleteMinute)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // The starting code is -1 cast to ReturnCode, so any path that does not reach the
            // success assignment below returns a value other than SUCEEDED.
            CEnumerator.ReturnCode enmRetCode = (CEnumerator.ReturnCode)(-1);
            CDBManager oDB = null;
            DataSet oDS = null;
            List<string> olQueryArgs = null;
            DataSet odsData = null;
            List<string> olMessageContents = null;

            // Failures clear this flag instead of returning, so several checks can each add their
            // own message in one run.
            bool blnIsValidated = true;
            int intStatus = -1;
            int intDelegateStatus = -1;
            int intMinutesStatus = -1;
            string strDescription = string.Empty;
            int intMeetingId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AAA);

                oDB = new CDBManager(ref moBaton);

                // A null request adds InvalidInput and returns -1; the finally block still runs.
                if (oDeleteMinute == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.InvalidInput, null, 1));
                    return enmRetCode;
                }

                oDS = new DataSet();
                // The description is read first only so later messages can show it; the result of
                // this lookup is ignored, so strDescription stays empty if it fails.
                CSQLManager.MakeParm(ref oDS, "MINUTES_ID", CEnumerator.DBManager.DataTypes.INT, oDeleteMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                oDB.GetFieldValue<string>("MEETING_MINUTES", "DESCRIPTION", ref strDescription, oDS);

                //Validate if the meeting still exists
                oDS = new DataSet();
                // Each lookup builds a fresh parameter DataSet holding only the MINUTES_ID or
                // MEETING_ID condition it needs.
                CSQLManager.MakeParm(ref oDS, "MINUTES_ID", CEnumerator.DBManager.DataTypes.INT, oDeleteMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // If MEETING_ID cannot be read for these minutes, the else branch reports
                // MinutesNotExist and none of the other checks run.
                if (oDB.GetFieldValue<int>("MEETING_MINUTES", "MEETING_ID", ref intMeetingId, oDS) == CEnumerator.ReturnCode.SUCEEDED)
                {
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "MEETING_ID", CEnumerator.DBManager.DataTypes.INT, intMeetingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // If the meeting STATUS cannot be read, no message is added and this check is
                    // skipped.
                    if (oDB.GetFieldValue<int>("MEETING_HEADER", "STATUS", ref intStatus, oDS) == CEnumerator.ReturnCode.SUCEEDED)
                    {
                        // Only meeting status 1 passes; for example, 0 or 2 adds MeetingNotExist
                        // and the remaining checks still run.
                        if (intStatus != 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.MeetingNotExist, null, 1), "", 43, oDeleteMinute.MinuteHeader.MINUTES_ID.Value, strDescription);
                            blnIsValidated = false;
                        }
                    }

                    //Validate if the minutes still exists
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "MINUTES_ID", CEnumerator.DBManager.DataTypes.INT, oDeleteMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDB.GetFieldValue<int>("MEETING_MINUTES", "STATUS", ref intMinutesStatus, oDS) == CEnumerator.ReturnCode.SUCEEDED)
                    {
                        // Minutes that are Inactive or Completed cannot be deleted; any other
                        // status passes this check.
                        if (intMinutesStatus == (int)CEnumerator.Default.Inactive || intMinutesStatus == (int)CEnumerator.MinutesStatus.Completed)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.MinutesCannotBeDeleted, null, 1), "", 43, oDeleteMinute.MinuteHeader.MINUTES_ID.Value, strDescription);
                            blnIsValidated = false;
                        }
                    }

                    olQueryArgs = new List<string>();
                    // Argument order is meeting id, then login name, the order GetAttendeeStatus
                    // receives them in; delete validation uses msLoginName even for guest logins.
                    olQueryArgs.Add(intMeetingId.ToString());
                    olQueryArgs.Add(moBaton.msLoginName);
                    //Validate if the user still registered in the meeting or not.
                    //Validate if the user status still enabled or not.
                    odsData = new DataSet();
                    odsData = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Minutes, (int)CEnumerator.MinutesProc.GetAttendeeStatus, olQueryArgs), false);
                    // No result set or no row means the user is not an attendee of this meeting.
                    if (odsData == null || odsData.Tables.Count < 1 || odsData.Tables[0].Rows.Count < 1)
                    {
                        //If user not registered in the specific meeting, user cannot perform this transaction on meeting.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.UserNotRegisteredInMeeting, null, 1), "", 43, oDeleteMinute.MinuteHeader.MINUTES_ID.Value, strDescription);
                        blnIsValidated = false;
                    }
                    else if (odsData.Tables[0].Rows.Count > 0 && int.TryParse(odsData.Tables[0].Rows[0]["USER_STATUS"].ToString(), out intDelegateStatus) && intDelegateStatus != 1)
                    {
                        //If user not enabled to perform the process, user cannot perform this transaction on meeting.
                        olMessageContents = new List<string>();
                        // A row whose USER_STATUS parses to anything other than 1 (e.g. "0") is
                        // denied, with "removing" filling the message. A value that does not parse
                        // as an integer passes, as does 1.
                        olMessageContents.Add("removing");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.UserAccessDenied, olMessageContents, 1));
                        blnIsValidated = false;
                    }
                }
                else
                {
                    //Meeting not exists.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.MinutesNotExist, null, 1), "", 43, oDeleteMinute.MinuteHeader.MINUTES_ID.Value, strDescription);
                    blnIsValidated = false;
                }

                // True only if none of the checks above cleared the flag.
                if (blnIsValidated)
                {
                    enmRetCode = CEnumerator.ReturnCode.SUCEEDED;
                }

            }
            catch (Exception ex)
            {
                // The exception text becomes the content of the generic error; the return code
                // stays -1.
                olMessageContents = new List<string>();
                olMessageContents.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.GenericErrorOccurred, olMessageContents, 1));
            }
            finally
            {
                // Runs on every exit, including the early return for null input, so AAA and ZZZ
                // are always paired.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ZZZ);
                oDiag = null;
                oDB = null;
                olMessageContents = null;
                olQueryArgs = null;
                odsData = null;
            }

            return enmRetCode;
        }

        #endregion

        #region validate complete minutes
        /// <summary>
        /// validate complete minutes
        /// </summary>
        /// <param name="oCompleteMinute"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ValidateCompleteMinutes(Minute oCompleteMinute)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enmRetCode = (CEnumerator.ReturnCode)(-1);
            CDBManager oDB = null;
            List<string> olMessageContents = null;
            List<string> olQueryArgs = null;
            // Collects the two queries that are sent together to GetData further down.
            List<string> olSQL = null;
            DataSet oDS = null;
            DataSet odsData = null;

            int intMeetingStatus = -1;
            bool blnIsValidated = true;
            int intMinutesStatus = -1;
            int intDelegateStatus = -1;
            string strDescription = string.Empty;
            int intCompletionType = -1;
            int intStatus = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AAA);
                oDB = new CDBManager(ref moBaton);
                if (oCompleteMinute == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.InvalidInput, null, 1));
                    return enmRetCode;
                }

                olSQL = new List<string>();
                olQueryArgs = new List<string>();
                olQueryArgs.Add(oCompleteMinute.MinuteHeader.MINUTES_ID.ToString());

                //Validate the existance of the minutes
                
                odsData = new DataSet();
                // One row from this query supplies DESCRIPTION, MINUTES_STATUS, COMPLETION_TYPE,
                // MEETING_ID and STATUS for all later checks.
                odsData = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Minutes, (int)CEnumerator.MinutesProc.ValidateExistingMinuteByID, olQueryArgs), false);

                if ((odsData != null) && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                {
                    strDescription = odsData.Tables[0].Rows[0]["DESCRIPTION"].ToString();
                    // int.TryParse sets the value to 0 when the column does not parse, so an
                    // unreadable status is compared as 0, not -1.
                    int.TryParse(odsData.Tables[0].Rows[0]["MINUTES_STATUS"].ToString(), out intMinutesStatus);
                    int.TryParse(odsData.Tables[0].Rows[0]["COMPLETION_TYPE"].ToString(), out intCompletionType);
                    // Writes the stored completion type into the caller's Minute object; this
                    // happens before any status check, so the caller sees it even when validation
                    // fails.
                    oCompleteMinute.MinuteHeader.COMPLETION_TYPE = intCompletionType;

                    // Deleted and Completed minutes stop at once with their own message; of the
                    // remaining statuses only Cancelled and Pending continue, and any other status
                    // stops with MinuteDeclined.
                    if (intMinutesStatus == (int)CEnumerator.MinutesStatus.Deleted)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinute_Process.MinuteDeleted, null, 1), "", 43, oCompleteMinute.MinuteHeader.MINUTES_ID.Value, strDescription);
                        return enmRetCode;
                    }
                    else if (intMinutesStatus == (int)CEnumerator.MinutesStatus.Completed)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.MinutesAlreadyCompleted, null, 1), "", 43, oCompleteMinute.MinuteHeader.MINUTES_ID.Value, strDescription);
                        return enmRetCode;
                    }
                    else if (intMinutesStatus != (int)CEnumerator.MinutesStatus.Cancelled && intMinutesStatus != (int)CEnumerator.MinutesStatus.Pending)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.MinuteDeclined, null, 1), "", 43, oCompleteMinute.MinuteHeader.MINUTES_ID.Value, strDescription);
                        return enmRetCode;
                    }

                    olQueryArgs = new List<string>();

                    // The user identifier is the guest authentication id for guest logins,
                    // otherwise the login name; here it is wrapped in marker strings, while the
                    // attendee query below receives it without them.
                    olQueryArgs.Add(string.Concat("N*_NCS_SINGLE_QUOTES_*", moBaton.bIsGuestLogin == true ? moBaton.sGuestAuthenticationId : moBaton.msLoginName, "*_NCS_SINGLE_QUOTES_*"));
                    olQueryArgs.Add(oCompleteMinute.MinuteHeader.MINUTES_ID.ToString());
                    // The order in which queries are added fixes table positions: table 0 is the
                    // percentage result and table 1 the attendee status, and the checks below
                    // index them that way.
                    olSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Minutes, (int)CEnumerator.MinutesProc.GetMinutesIsPercent100, olQueryArgs));

                    olQueryArgs = new List<string>();
                    olQueryArgs.Add(odsData.Tables[0].Rows[0]["MEETING_ID"].ToString());
                    olQueryArgs.Add(moBaton.bIsGuestLogin == true ? moBaton.sGuestAuthenticationId : moBaton.msLoginName);
                    //Validate user login status (already exist or not exist)
                    olSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Minutes, (int)CEnumerator.MinutesProc.GetAttendeeStatus, olQueryArgs));

                    // Both queries go in one call, so one DataSet comes back with one table per
                    // query.
                    oDS = oDB.GetData(olSQL, false);
                    // A null result, or two empty tables, means the user is neither on the minutes
                    // nor an attendee. If the table count is not 2, this and the next branch are
                    // skipped.
                    if (oDS == null || (oDS != null && oDS.Tables.Count == 2 && oDS.Tables[0].Rows.Count == 0 && oDS.Tables[1].Rows.Count == 0))
                    {
                        //If user not registered in the specific minutes, user cannot perform this transaction on minutes.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.UserNotRegisteredInMinutes, null, 1), "", 43, oCompleteMinute.MinuteHeader.MINUTES_ID.Value, strDescription);
                        blnIsValidated = false;
                    }
                    else if (oDS.Tables.Count == 2 && oDS.Tables[1].Rows.Count > 0 && oDS.Tables[0].Rows.Count == 0 && int.TryParse(oDS.Tables[1].Rows[0]["USER_STATUS"].ToString(), out intDelegateStatus) && intDelegateStatus != 1)
                    {
                        //If user not enabled to perform the process, user cannot perform this transaction on minutes.
                         olQueryArgs = new List<string>();
                         // The attendee status is checked only when table 0 is empty; USER_STATUS
                         // other than 1 denies access, with "completing" filling the message.
                         olQueryArgs.Add("completing");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.UserAccessDenied, olQueryArgs, 1), "", 43, oCompleteMinute.MinuteHeader.MINUTES_ID.Value, strDescription);
                        blnIsValidated = false;
                    }
                    else if (oDS.Tables[0].Rows.Count > 0 && int.TryParse(oDS.Tables[0].Rows[0]["STATUS"].ToString(), out intStatus) && intStatus == 1)
                    {
                        // A row in table 0 with STATUS 1 means the minutes are not yet at 100
                        // percent. Example: table 0 with STATUS 0 passes, and so does an empty
                        // table 0 with USER_STATUS 1. The message receives the meeting id and user
                        // identifier set above.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.PercentageMustBe100, olQueryArgs, 1), "", 43, oCompleteMinute.MinuteHeader.MINUTES_ID.Value, strDescription);
                        blnIsValidated = false;
                    }

                    // This check runs even after earlier failures, so one call can report both a
                    // user problem and MinutesNotActive.
                    int.TryParse(odsData.Tables[0].Rows[0]["STATUS"].ToString(), out intMeetingStatus);
                    // The minutes row's STATUS must equal MinutesStatus.Active; a value that fails
                    // to parse becomes 0 and is compared as such.
                    if (intMeetingStatus != (int)CEnumerator.MinutesStatus.Active)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.MinutesNotActive, null, 1), "", 43, oCompleteMinute.MinuteHeader.MINUTES_ID.Value, strDescription);
                        blnIsValidated = false;
                    }
                }
                else
                {
                    //Meeting not exists.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.MinutesNotExist, null, 1), "", 43, oCompleteMinute.MinuteHeader.MINUTES_ID.Value, string.Empty);
                    blnIsValidated = false;
                }

                // Success needs every check to pass; the early returns above never reach this.
                if (blnIsValidated)
                {
                    enmRetCode = CEnumerator.ReturnCode.SUCEEDED;
                }

            }
            catch (Exception ex)
            {
                // As in delete validation, the exception message is shown through
                // GenericErrorOccurred and -1 is returned.
                olMessageContents = new List<string>();
                olMessageContents.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Minutes, (int)CEnumerator.MsgMinutes.GenericErrorOccurred, olMessageContents, 1));
            }
            finally
            {
                // Closes the diagnosis started with AAA on every exit path, including the early
                // returns inside the status checks.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ZZZ);
                oDiag = null;
                oDB = null;
                olMessageContents = null;
                olQueryArgs = null;
                olSQL = null;
                oDS = null;
                odsData = null;
            }

            return enmRetCode;
        }
        #endregion

        #endregion


    }
}
