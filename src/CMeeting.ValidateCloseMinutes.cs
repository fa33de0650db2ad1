/*
 * Reads minutes details and checks and records approval and closing of meeting minutes, as part of
 * the CMeeting class. Every method shares moBaton, which supplies the login name and client time
 * zone and collects user messages; failures are reported by adding a message there and returning
 * Failed or an empty response rather than by throwing. GetMinutesDetails checks the session, then
 * fetches five related result sets for one minutes id in a single GetData call. ApproveMinute
 * calls ValidateApprovetMinutes before it updates the status to APPROVED, then stores any comments
 * and logs the operation. ValidateCloseMinutes applies the checks for closing minutes and returns
 * Successful only when every check passes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Meeting;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using ModuleList = Wrench_Shared.CEnumerator.Meeting.ModuleList;
using Minute = Wrench_DataContract.Meeting.Minute;

namespace PelvaNix
{
    public partial class CMeeting
    {
        /// <summary>
        /// Method used to get the minutes details based the minutes identifier
        /// </summary>
        /// <param name="oGetMinute">Get Minutes information like Minutes Identifier</param>
        /// <returns>Minutes Details</returns>
        public DataResponse GetMinutesDetails(GetMinute oGetMinute)
        {

            // The tracer shares moBaton by reference; MethodEnter here is paired with MethodExit
            // in the finally block, so both are traced on every return path.
            CDiagnostics oTrace = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = default;
            List<string> liTokens;
            List<string> liTable;
            Dictionary<string, string> odSQLs;

            // A response is created before the login check so that a rejected login still returns
            // an object carrying the request token.
            DataResponse oMinutes = default;

            bool llIdleProcess = false;

            List<ProcessDetail> liProcess = new List<ProcessDetail>();

            try
            {
                oTrace.WrenchDiagnosis(DiagnosisTrigger.MethodEnter);
                oMinutes = new DataResponse();
                // The null-conditional read lets the login check run even when the request itself
                // is null; the null request is only reported after login succeeds.
                oMinutes.Token = oGetMinute?.Token;

                CAccessControl oAccessControl = new CAccessControl(ref moBaton);
                // A Failed login ends the call at once. ManageLogin sets llIdleProcess by
                // reference, and when it is true the token is cleared, so the caller receives an
                // empty token instead of the stale one.
                if (oAccessControl.ManageLogin(oMinutes.Token, ref llIdleProcess, true, Modules.MEETING, SubModules.Minutes, false) == ReturnCode.Failed)
                {
                    if (llIdleProcess)
                    {
                        oMinutes.Token = string.Empty ;
                    }
                    return oMinutes;
                }

                oDBManager = new CDBManager(ref moBaton);

                if (oGetMinute == null)
                {
                    // Message 2 is added with no record context (-1 identifiers) because there is
                    // no minutes id to report.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 2), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
                    return oMinutes;
                }

                // Each statement is stored under its own key and all of them are sent to GetData
                // together; Dictionary.Add throws on a repeated key, so each key must stay unique.
                odSQLs = new Dictionary<string, string>();

                liTokens = new List<string>();

                // Minutes Details
                liTable = new List<string>();
                // Every query gets the same single token, the minutes id, which GetSQL places into
                // the named template.
                liTable.Add(oGetMinute.MINUTES_ID.ToString());
                odSQLs.Add("MINUTES_DETAILS", CSQLManager.GetSQL(Modules.MEETING, ModuleList.Minutes_Minute_Details, liTable));

                // Minutes Actionee Details
                liTable = new List<string>();
                liTable.Add(oGetMinute.MINUTES_ID.ToString());
                odSQLs.Add("MINUTES_ACTIONIEE", CSQLManager.GetSQL(Modules.MEETING, ModuleList.Minutes_Actionee, liTable));

                // Minutes Non-Invitee Details
                liTable = new List<string>();
                liTable.Add(oGetMinute.MINUTES_ID.ToString());
                odSQLs.Add("MINUTES_NON_INVITEE", CSQLManager.GetSQL(Modules.MEETING, ModuleList.Minutes_Non_Invitee, liTable));

                // Minutes Attachments
                liTable = new List<string>();
                liTable.Add(oGetMinute.MINUTES_ID.ToString());
                odSQLs.Add("MINUTES_ATTACHMENTS", CSQLManager.GetSQL(Modules.MEETING, ModuleList.Minutes_Attachments, liTable));

                // Minutes Comments
                liTable = new List<string>();
                liTable.Add(oGetMinute.MINUTES_ID.ToString());
                odSQLs.Add("MINUTES_COMMENTS", CSQLManager.GetSQL(Modules.MEETING, ModuleList.Minutes_Comments, liTable));

                oMinutes = new DataResponse();
                // The response returned is the one built by GetData, which replaces the object
                // created just before it.
                oMinutes = oDBManager.GetData(odSQLs, false, null);

                return oMinutes;
            }
            catch (Exception oEx)
            {
                // Any exception becomes message 1 with the exception text as its token; control
                // then falls through to the final return with whatever response exists at that
                // point.
                liTokens = new List<string>();
                liTokens.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 1, liTokens), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
            }
            finally
            {
                oTrace.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oTrace = null;
                oDBManager = null;

                liTokens = null;
                liTable = null;

                // The finally block also runs on the early returns, so responses from a failed
                // login, a null request and a successful fetch all leave through here.
                CTools oCommonTools = new CTools(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);

                // ManageScheduledProcess(false) and ExitHandler run before the response is handed
                // back; ExitHandler fills liProcess by reference, and that list is attached as
                // ProcessDetails.
                oUtility.ManageScheduledProcess(false);
                oCommonTools.ExitHandler(null, ref liProcess);

                oMinutes.ProcessDetails = liProcess;
                liProcess = null;
            }

            return oMinutes;
        }

        /// <summary>
        /// Checks whether the current user may approve the minutes. The checks do not stop at the
        /// first failure, so one message is added for each rule that fails. The method returns
        /// Successful only if none failed.
        /// </summary>
        public ReturnCode ValidateApprovetMinutes(Minute oApproveMinute)
        {
            CDiagnostics oTrace = new CDiagnostics(ref moBaton);
            ReturnCode oReturnCode = ReturnCode.Failed;
            CDBManager oDBManager = default;
            List<string> liTokens;

            List<string> liWhere;
            bool llIsValid = true;
            DataSet loTempParams;
            DataSet loStatus;
            DataSet loParticipants;

            // The -1 defaults do not survive a failed parse, because int.TryParse sets its out
            // value to 0 on failure. For example, a STATUS of "x" becomes 0 and is then compared
            // with the enum values.
            int participantLogin = -1, minuteStatus = -1, meetingStatus = -1;
            string minutesPoint = string.Empty;

            try
            {
                oTrace.WrenchDiagnosis(DiagnosisTrigger.MethodEnter);
                oDBManager = new CDBManager(ref moBaton);

                if (oApproveMinute == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 2), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
                    return oReturnCode;
                }

                //Get MeetingId from Minutes Header
                liWhere = new List<string>();
                // MinuteHeader is not checked for null; a null header throws here, and the catch
                // block turns the exception into message 1 and returns Failed.
                liWhere.Add(oApproveMinute.MinuteHeader.MINUTES_ID.ToString());

                // FilterFields limits the fetch to MEETING_ID, STATUS and DESCRIPTION. Only the
                // first row of the first table is read.
                loStatus = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.MEETING, ModuleList.Meeting_Minute_Fetch, liWhere), "MEETING_ID,STATUS,DESCRIPTION"), false);

                if (loStatus != null && loStatus.Tables.Count > 0 && loStatus.Tables[0].Rows.Count > 0)
                {
                    // The minutes DESCRIPTION is passed as context text with each approval message
                    // below.
                    minutesPoint = loStatus.Tables[0].Rows[0]["DESCRIPTION"].ToString();
                    int.TryParse(loStatus.Tables[0].Rows[0]["STATUS"].ToString(), out minuteStatus);
                    // Only minutes in SCHEDULED status can be approved. Any other status,
                    // including an unparsable one read as 0, adds message 58.
                    if (minuteStatus != (int)MinuteStatus.SCHEDULED)
                    {
                        //Minutes are already been approved.Please reset status.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 58), "Failed to Approve minutes", 43, oApproveMinute.MinuteHeader.MINUTES_ID.Value, minutesPoint, 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
                        llIsValid = false;
                    }

                    liWhere = new List<string>();
                    liWhere.Add(loStatus.Tables[0].Rows[0]["MEETING_ID"].ToString());
                    // This result holds the parent meeting row found by MEETING_ID. If the row is
                    // missing, no message is added and this check counts as passed.
                    loParticipants = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.MEETING, ModuleList.Get_Meeting, liWhere), "MEETING_ID,STATUS"), false);
                    if (loParticipants != null && loParticipants.Tables.Count > 0 && loParticipants.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(loParticipants.Tables[0].Rows[0]["STATUS"].ToString(), out meetingStatus);
                        // The meeting itself must be in Farewell status before its minutes can be
                        // approved; otherwise message 166 is added.
                        if (meetingStatus != (int)MeetingStatus.Farewell)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 166), "Failed to Approve minutes", 43, oApproveMinute.MinuteHeader.MINUTES_ID.Value, minutesPoint, 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
                            llIsValid = false;
                        }
                    }
                    // These parameters select MEETING_USERS rows for this meeting whose user type
                    // is Actionee and whose login is the current user. A count below 1 means the
                    // user is not an actionee of the meeting and adds message 45.
                    loTempParams = new DataSet();
                    CSQLManager.MakeParm(ref loTempParams, "MEETING_ID", DBManager.DataTypes.INT, loStatus.Tables[0].Rows[0]["MEETING_ID"].ToString(), DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref loTempParams, "USER_TYPE", DBManager.DataTypes.INT, ((int)UserType.Actionee).ToString(), DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref loTempParams, "LOGIN_NAME", DBManager.DataTypes.NVARCHAR, moBaton.msLoginName, DBManager.DBOperators.Equal);
                    participantLogin = oDBManager.GetRowCount("MEETING_USERS", "LOGIN_NAME", loTempParams);
                    if (participantLogin < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 45), "Failed to Approve minutes", 43, oApproveMinute.MinuteHeader.MINUTES_ID.Value, minutesPoint, 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
                        llIsValid = false;
                    }
                }
                else
                {
                    // With no minutes row, message 26 is added and the meeting and user checks are
                    // skipped entirely.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 26), "Failed to Approve minutes", 43, oApproveMinute.MinuteHeader.MINUTES_ID.Value, "", 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
                    llIsValid = false;
                }

                // llIsValid starts true and is only ever cleared, so a single failed check
                // anywhere keeps the result Failed.
                if (llIsValid)
                {
                    oReturnCode = ReturnCode.Successful;
                }
                return oReturnCode;

            }
            catch (Exception oEx)
            {
                liTokens = new List<string>();
                liTokens.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 1, liTokens), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
            }
            finally
            {
                oTrace.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oTrace = null;
                oDBManager = null;
                liTokens = null;
                liWhere = null;
                loStatus = null;
                loParticipants = null;
                loTempParams = null;
            }

            return oReturnCode;
        }
        /// <summary>
        /// Method to save approve status against the minutes
        /// </summary>
        /// <param name="oApproveMinute">Minutes Identifier</param>
        /// <returns> returns the operation status</returns>
        public ReturnCode ApproveMinute(Minute oApproveMinute)
        {
            ReturnCode oReturnCode = ReturnCode.Failed;
            CDiagnostics oTrace = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = default;
            DataSet oParams;
            DataSet loDs;

            List<string> liTokens;
            List<string> liSQLString;
            List<string> liPostSetOperations;
            string lsSetStatement = string.Empty;

            string minutesPoint = string.Empty;

            try
            {
                oTrace.WrenchDiagnosis(DiagnosisTrigger.MethodEnter);
                oDBManager = new CDBManager(ref moBaton);
                CTools oCommonTools = new CTools(ref moBaton);

                // The null check comes before validation because ValidateApprovetMinutes would
                // report the same message again.
                if (oApproveMinute == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 2), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
                    return oReturnCode;
                }

                // A failed validation has already added its messages, so this method adds none of
                // its own here.
                if (ValidateApprovetMinutes(oApproveMinute) == ReturnCode.Failed)
                    return oReturnCode;

                liPostSetOperations = new List<string>();
                oParams = new DataSet();
                // The SET clause is built from a single STATUS parameter set to APPROVED, using
                // the client time zone from moBaton.
                CSQLManager.MakeParm(ref oParams, "STATUS", DBManager.DataTypes.INT, ((int)MinuteStatus.APPROVED).ToString(), DBManager.DBOperators.Equal);
                lsSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParams);

                liSQLString = new List<string>();
                // The order matters: the SET clause fills the first token of the Approve_minutes
                // template and the minutes id fills the second.
                liSQLString.Add(lsSetStatement);
                liSQLString.Add(oApproveMinute.MinuteHeader.MINUTES_ID.ToString());
                liPostSetOperations.Add(CSQLManager.GetSQL(Modules.MEETING, ModuleList.Approve_minutes, liSQLString));

                // The list holds exactly one statement at this point, so this test passes whenever
                // execution reaches it.
                if (liPostSetOperations.Count > 0)
                {
                    // Comments, the description lookup and the log entry happen only after the
                    // status update succeeds. A failed update returns Failed with no further
                    // message from this method.
                    if (oDBManager.ExecuteSQL(liPostSetOperations) == ReturnCode.Successful)
                    {
                        oReturnCode = ReturnCode.Successful;

                        // Insert Comments, If provided by the user
                        ManageMinutesComments(oApproveMinute);

                        loDs = new DataSet();
                        CSQLManager.MakeParm(ref loDs, "MINUTES_ID", DBManager.DataTypes.INT, oApproveMinute.MinuteHeader.MINUTES_ID.ToString(), DBManager.DBOperators.Equal);
                        // The description is read again from MEETING_MINUTES by minutes id, only
                        // to build the log text.
                        oDBManager.GetFieldValue<string>("MEETING_MINUTES", "DESCRIPTION", ref minutesPoint, loDs);

                        // The meeting id comes from the request header, not from the database row
                        // that validation read.
                        LogOperation(Wrench_Shared.CEnumerator.Meeting.Operations.APPROVE_MINUTES, Convert.ToInt32(oApproveMinute.MinuteHeader.MEETING_ID), "Minutes '" + minutesPoint + "' has been Approved.");

                    }
                }
            }
            catch (Exception oEx)
            {
                // Because oReturnCode is set to Successful before the comment, lookup and log
                // steps, an exception in those steps adds message 1 but the method still returns
                // Successful.
                liTokens = new List<string>();
                liTokens.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 1, liTokens), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
            }
            finally
            {
                oTrace.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oTrace = null;
                oDBManager = null;
                liPostSetOperations = null;
                liSQLString = null;
                loDs = null;
                liTokens = null;
                oParams = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// Checks whether the minutes may be closed. As in approval, every failed rule adds its own
        /// message, and the method returns Successful only if none failed.
        /// </summary>
        public ReturnCode ValidateCloseMinutes(Minute oCloseMinute)
        {
            CDiagnostics oTrace = new CDiagnostics(ref moBaton);
            ReturnCode oReturnCode = ReturnCode.Failed;
            CDBManager oDBManager = default;
            List<string> liTokens;

            List<string> liWhere, liQuery;
            bool llIsValid = true;

            DataSet loMinutes, loPreScheduleCount;

            int minuteStatus = -1, scheduledCount = -1;
            string minutesPoint = string.Empty;

            try
            {
                oTrace.WrenchDiagnosis(DiagnosisTrigger.MethodEnter);
                oDBManager = new CDBManager(ref moBaton);

                if (oCloseMinute == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 2), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
                    return oReturnCode;
                }

                liQuery = new List<string>();
                liWhere = new List<string>();
                liWhere.Add(oCloseMinute.MinuteHeader.MINUTES_ID.ToString());

                // Both templates use the same minutes id token. They run in one GetData call, so
                // table 0 holds the minutes row and table 1 holds the scheduled count, in the
                // order they are added.
                liQuery.Add(CSQLManager.GetSQL(Modules.MEETING, ModuleList.Minutes_By_Id, liWhere));
                liQuery.Add(CSQLManager.GetSQL(Modules.MEETING, ModuleList.Scheduled_Count, liWhere));

                loMinutes = oDBManager.GetData(liQuery, false);
                if (loMinutes != null && loMinutes.Tables.Count > 0 && loMinutes.Tables[0].Rows.Count > 0)
                {
                    // DESCRIPTION supplies the context text for each close message below.
                    minutesPoint = loMinutes.Tables[0].Rows[0]["DESCRIPTION"].ToString();

                    liWhere = new List<string>();

                    liWhere.Add(oCloseMinute.MinuteHeader.MINUTES_ID.ToString());
                    // The second token is the login name with each apostrophe doubled, wrapped in
                    // the marker string that the SQL template expects around quoted values.
                    liWhere.Add("*_NCS_SINGLE_QUOTES_*" + moBaton.msLoginName?.Replace("'", "''") + "*_NCS_SINGLE_QUOTES_*");
                    loPreScheduleCount = new DataSet();

                    loPreScheduleCount = oDBManager.GetData(CSQLManager.GetSQL(Modules.MEETING, ModuleList.PreReSchedule_Count, liWhere), false);

                    // Only the presence of a row is tested, not its value. No row adds message
                    // 168, and the status checks still run afterwards.
                    if (loPreScheduleCount == null || loPreScheduleCount.Tables.Count < 1 || loPreScheduleCount.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 168), "Failed to Close minutes", 43, oCloseMinute.MinuteHeader.MINUTES_ID.Value, minutesPoint, 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
                        llIsValid = false;
                    }

                    int.TryParse(loMinutes.Tables[0].Rows[0]["MINUTES_STATUS"].ToString(), out minuteStatus);
                    // RESOLVED minutes skip the scheduled-count rule altogether.
                    if (minuteStatus != (int)MinuteStatus.RESOLVED)
                    {
                        if (loMinutes != null && loMinutes.Tables.Count > 0 && loMinutes.Tables[1].Rows.Count > 0)
                        {
                            // The count must be exactly 1. For example, CNT 0 or CNT 2 adds
                            // message 59, and an unparsable value reads as 0 and fails the same
                            // way.
                            int.TryParse(loMinutes.Tables[1].Rows[0]["CNT"].ToString(), out scheduledCount);
                            if (scheduledCount != 1)
                            {
                                //At least one user should be scheduled against the actionee or clarification type of users to close the minutes.
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 59), "Failed to Close minutes", 43, oCloseMinute.MinuteHeader.MINUTES_ID.Value, minutesPoint, 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
                                llIsValid = false;
                            }
                        }
                        else
                        {
                            // A count table with no rows gets the same message 59 as a wrong
                            // count.
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 59), "Failed to Close minutes", 43, oCloseMinute.MinuteHeader.MINUTES_ID.Value, minutesPoint, 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
                            llIsValid = false;
                        }

                    }
                }
                else
                {
                    // With no minutes row, message 26 is added and all other close checks are
                    // skipped.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 26), "Failed to Close minutes", 43, oCloseMinute.MinuteHeader.MINUTES_ID.Value, "", 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
                    llIsValid = false;
                }

                if (llIsValid)
                {
                    oReturnCode = ReturnCode.Successful;
                }
                return oReturnCode;

            }
            catch (Exception oEx)
            {
                // Any exception, including a null MinuteHeader, is reported as message 1 with its
                // text, and the method returns Failed.
                liTokens = new List<string>();
                liTokens.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MEETING, 1, liTokens), "", -1, -1, "", 1, null, MessageType.Critical, null, ReturnCode.Failed, null);
            }
            finally
            {
                oTrace.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oTrace = null;
                oDBManager = null;
                liTokens = null;
                liWhere = null;
                liQuery = null;
                loMinutes = null;
                loPreScheduleCount = null;
            }

            return oReturnCode;
        }
    }
}
