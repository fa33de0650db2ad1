/*
 * Checks and applies putting meeting minutes on hold, and checks whether held minutes may be
 * resumed, for the user carried in moBaton (the guest authentication id for guest logins, the
 * login name otherwise). HoldMinute runs ValidateHoldMinutes first and, unless it returns
 * ExceptionError, sends two updates in one ExecuteSQL call: the minutes status becomes
 * DecisionHeld and a status-history row is marked Hold. After that it handles comments and logs
 * the operation. Both validators load the minutes row by MINUTES_ID and compare its
 * MINUTES_STATUS. They then run a batch of queries whose result tables are read by position: the
 * user's actions on the minutes, the user's attendance at the meeting, and, for resume, the hold
 * history. Failures are reported as messages in moBaton.Messages, exceptions become a system_error
 * message, and each method returns ExceptionError unless it reaches its success step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_DataContract.Meeting;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator.Record;
using static Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Shared.CEnumerator.Meeting;

namespace PelvaNix
{
    public partial class CMeeting
    {
        /// <summary>
        /// Decides whether the current user may put the minutes on hold. It returns Success or
        /// ExceptionError, with the reasons left in moBaton.Messages; unlike the resume check,
        /// later checks still run after a failed one, so several messages can pile up in one call.
        /// </summary>
        public CEnumerator.ReturnCode ValidateHoldMinutes(Minute oHoldMinute)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Stays ExceptionError on every path except the final lbValidate check, so a caught
            // exception also ends as ExceptionError.
            CEnumerator.ReturnCode lRetCode = CEnumerator.ReturnCode.ExceptionError;
            CDBManager oDbManager = null;
            List<string> loParams = null;
            List<string> loFilterField = null;
            List<string> loSQLProperties = null;
            DataSet loDs = null;
            DataSet loMinutesDetails = null;
            // Cleared by any failed check instead of returning at once, which lets the permission
            // checks below still run and add their own messages.
            bool lbValidate = true;
            int liMinutesStatus = -1;
            int liStatus = -1;
            string lsMinuteHeader = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDbManager = new CDBManager(ref moBaton);

                // Check for null minute
                if (oHoldMinute == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                       (int)CEnumerator.Messages.invalid_parameter, null));
                    // Returning inside try still runs the finally block, so the exit diagnosis is
                    // logged on early returns too.
                    return lRetCode;
                }

                loSQLProperties = new List<string>();
                loParams = new List<string>();
                loParams.Add(oHoldMinute.MinuteHeader.MINUTES_ID.ToString());
                loMinutesDetails = new DataSet();
                // Loads the minutes row; DESCRIPTION, MINUTES_STATUS and MEETING_ID are all read
                // from its first row below.
                loMinutesDetails = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, CEnumerator.SQL_Statements.SEL_MINUTES, loParams));
                if (loMinutesDetails == null || 
                    loMinutesDetails.Tables.Count < 1 || 
                    loMinutesDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                       (int)CEnumerator.Messages.no_such_minutes_found, null), "", 43, oHoldMinute.MinuteHeader.MINUTES_ID.Value);
                    return lRetCode;
                }
                lsMinuteHeader = loMinutesDetails.Tables[0].Rows[0]["DESCRIPTION"].ToString();
                // On a non-numeric status TryParse sets liMinutesStatus to 0, and the comparison
                // below is then made against 0.
                Int32.TryParse(loMinutesDetails.Tables[0].Rows[0]["MINUTES_STATUS"].ToString(), out liMinutesStatus);
                // Only minutes still in DecisionPending may be held; anything else is reported as
                // already on hold, and validation continues.
                if (liMinutesStatus != (int)CEnumerator.DecisionStatus.DecisionPending)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                       (int)CEnumerator.Messages.minutes_already_on_hold, null), "", 43, oHoldMinute.MinuteHeader.MINUTES_ID.Value, lsMinuteHeader);
                    lbValidate = false;
                }

                loSQLProperties = new List<string>();
                loParams = new List<string>();
                // The user is wrapped in the marker text for the action query, while the
                // attendance query below gets the bare name.
                loParams.Add("N*_NCS_SINGLE_QUOTES_*" + (moBaton.bIsGuestLogin ? moBaton.sGuestAuthenticationId : moBaton.msLoginName) + "*_NCS_SINGLE_QUOTES_*");
                loParams.Add(oHoldMinute.MinuteHeader.MINUTES_ID.ToString());
                loSQLProperties.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, CEnumerator.SQL_Statements.SEL_ACTION_OF_MINUTES, loParams));
                loParams = new List<string>();
                loParams.Add(loMinutesDetails.Tables[0].Rows[0]["MEETING_ID"].ToString());
                loParams.Add(moBaton.bIsGuestLogin ? moBaton.sGuestAuthenticationId: moBaton.msLoginName);
                loSQLProperties.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, CEnumerator.SQL_Statements.SEL_ATTENDANCEID, loParams));
                // The code reads Tables[0] as the user's action rows and Tables[1] as the user's
                // attendance rows, in the order the statements were added.
                loDs = oDbManager.GetData(loSQLProperties);
                // No result at all, or exactly two tables with neither action nor attendance rows,
                // means the user has no tie to these minutes and gets the holding-permission
                // message.
                if (loDs == null || 
                    ((loDs != null && loDs.Tables.Count == 2) && 
                    (loDs.Tables[0].Rows.Count == 0 && loDs.Tables[1].Rows.Count == 0)))
                {                    
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                       (int)CEnumerator.Messages.no_minutes_action_holding_permission, null), "", 43, oHoldMinute.MinuteHeader.MINUTES_ID.Value, lsMinuteHeader);
                    lbValidate = false;
                }
                else if (loDs.Tables.Count == 2 && 
                    loDs.Tables[1].Rows.Count > 0 && 
                    loDs.Tables[0].Rows.Count == 0 )
                {
                    // If USER_STATUS does not parse, no message is added and this check passes.
                    if (Int32.TryParse(loDs.Tables[1].Rows[0]["USER_STATUS"].ToString(), out liStatus))
                    {
                        if (liStatus != (int)CEnumerator.UserStatus.Present)
                        {                            
                            loFilterField = new List<string>();
                            loFilterField.Add("holding");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                               (int)CEnumerator.Messages.user_can_not_take_minute_action, loFilterField), "", 43, oHoldMinute.MinuteHeader.MINUTES_ID.Value, lsMinuteHeader);
                            lbValidate = false;
                        }
                    }
                    
                }
                else if ((loDs.Tables[0].Rows.Count > 0) && 
                    (Int32.TryParse(loDs.Tables[0].Rows[0]["STATUS"].ToString(), out liStatus) && liStatus == 1))
                {                    
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                       (int)CEnumerator.Messages.minutes_already_part_of_held_meeting, loParams), "", 43, oHoldMinute.MinuteHeader.MINUTES_ID.Value, lsMinuteHeader);
                    lbValidate = false;
                }
                

                // Success only if none of the checks above cleared the flag.
                if (lbValidate)
                {
                    lRetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed as the message parameter; lRetCode stays
                // ExceptionError.
                loParams = new List<string>();
                loParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                    (int)CEnumerator.Messages.system_error, loParams));
            }
            finally
            {
                // Runs on every exit, including the early returns, so every entry diagnosis has a
                // matching exit.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDbManager = null;
                loParams = null;
                loFilterField = null;
                loSQLProperties = null;
                loMinutesDetails = null;
                loDs = null;
            }
            return lRetCode;
        }

        /// <summary>
        /// Puts the minutes on hold: it validates, builds two update statements, runs them
        /// together, and then updates comments and logs the action. It returns Success only when
        /// ExecuteSQL reports Success.
        /// </summary>
        public CEnumerator.ReturnCode HoldMinute(Minute oHoldMinute)
        {
            CEnumerator.ReturnCode lRetCode = CEnumerator.ReturnCode.ExceptionError;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            CTools oTools = null;
            List<string> loParams = null;
            List<string> loSQL = null;
            List<string> loSQLProperties = null;
            DataSet loParam = null;
            DataSet loMinutesDetail = null;
            string lsSql = string.Empty;
            string lsMinuteHeader = string.Empty;
            string lsActionTaken = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDbManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // Check for null minute
                if (oHoldMinute == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                       (int)CEnumerator.Messages.invalid_parameter, null));
                    return lRetCode;
                }
                // ValidateHoldMinutes returns only Success or ExceptionError, so any failed check
                // stops here; its messages are already in moBaton.Messages.
                if (ValidateHoldMinutes(oHoldMinute) == CEnumerator.ReturnCode.ExceptionError)
                { 
                    return lRetCode;
                }

                loSQL = new List<string>();
                loParam = new DataSet();
                // SET clause for the minutes table: STATUS becomes DecisionHeld, which is the
                // state ValidateResumeMinutes requires later.
                CSQLManager.MakeParm(ref loParam, "STATUS", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.DecisionStatus.DecisionHeld).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                lsSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParam);
                loParams = new List<string>();
                loParams.Add(lsSql);
                loParams.Add(oHoldMinute.MinuteHeader.MINUTES_ID.ToString());
                // The template takes the SET clause first and the minutes id second.
                loSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, CEnumerator.SQL_Statements.UPD_MINUTES_STATUS_MEETING_HELD, loParams));
                loParam = new DataSet();
                CSQLManager.MakeParm(ref loParam, "STATUS", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.MinutesStatusUpdateHistory.Hold).ToString(), CEnumerator.DBManager.DBOperators.Equal);                
                // Second SET clause, for the status-history row: STATUS Hold plus the action date
                // from oTools.GetDate().
                CSQLManager.MakeParm(ref loParam, "ACTION_TAKEN_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(), CEnumerator.DBManager.DBOperators.Equal);
                // ACTION_TAKEN is set only when comments were supplied, so empty comments leave
                // that column out of the update.
                if (!string.IsNullOrEmpty(oHoldMinute.MinuteHeader.COMMENTS))
                {
                    CSQLManager.MakeParm(ref loParam, "ACTION_TAKEN", CEnumerator.DBManager.DataTypes.String, oHoldMinute.MinuteHeader.COMMENTS.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                lsSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParam);
                loParams = new List<string>();
                loParams.Add(lsSql);
                loParams.Add(oHoldMinute.MinuteHeader.MINUTES_ID.ToString());
                // The history update also identifies the acting user, so ValidateResumeMinutes can
                // later compare the holder against whoever tries to resume.
                loParams.Add(moBaton.bIsGuestLogin ? moBaton.sGuestAuthenticationId: moBaton.msLoginName);
                loSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, CEnumerator.SQL_Statements.UPD_MINUTES_STATUS_UPDATE_HISTORY_MINUTE_HELD, loParams));
                
                loMinutesDetail = new DataSet();
                CSQLManager.MakeParm(ref loMinutesDetail, "MINUTES_ID", CEnumerator.DBManager.DataTypes.Integer, oHoldMinute.MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The description is fetched only for the log text; it is read before the updates
                // run.
                oDbManager.GetFieldValue<string>("MEETING_MINUTES", "DESCRIPTION", ref lsMinuteHeader, loMinutesDetail);
                // Both statements go to ExecuteSQL in one call, the minutes status first and the
                // history row second.
                if (loSQL.Count > 0 && oDbManager.ExecuteSQL(loSQL) == CEnumerator.ReturnCode.Success)
                {
                    // ManageMinutesComments runs before Success is set, so if it throws, the catch
                    // reports a system error and ExceptionError is returned even though ExecuteSQL
                    // already succeeded. An exception from LogOperation leaves Success in place.
                    ManageMinutesComments(oHoldMinute);
                    lRetCode = CEnumerator.ReturnCode.Success;
                    // The log entry is keyed by the MEETING_ID carried on the passed minute
                    // header, not by the value read from the database.
                    LogOperation(CEnumerator.Meeting.Operations.MINUTES_HOLD, Convert.ToInt32(oHoldMinute.MinuteHeader.MEETING_ID), "Minutes '" + lsMinuteHeader + "' is hold by '" + moBaton.sUserName + "'.");
                }
            }
            catch (Exception ex)
            {
                loParams = new List<string>();
                loParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                    (int)CEnumerator.Messages.system_error, loParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDbManager = null;
                loSQL = null;
                loParam = null;
                oTools = null;
                loParams = null;
                loSQLProperties = null;
                loMinutesDetail = null;
            }
            return lRetCode;
        }

        /// <summary>
        /// Decides whether the current user may resume held minutes. Unlike the hold check, it
        /// returns at the first failed check, so at most one failure message is added per call.
        /// </summary>
        public CEnumerator.ReturnCode ValidateResumeMinutes(Minute oResumeMinute)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lRetCode = CEnumerator.ReturnCode.ExceptionError;
            CDBManager oDbManager = null;
            List<string> loParams = null;
            List<string> loFilterField = null;
            List<string> loSQLProperties = null;
            DataSet loDs = null;
            DataSet loMinutesDetails = null;
            bool lbValidate = true;
            int liMinutesStatus = -1;
            int liStatus = -1;
            string lsMinuteHeader = string.Empty;
            string lsUserStatus = string.Empty;
            int liUserStatus = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDbManager = new CDBManager(ref moBaton);

                // Check for null minute
                if (oResumeMinute == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                       (int)CEnumerator.Messages.invalid_parameter, null));
                    return lRetCode;
                }

                loSQLProperties = new List<string>();
                loParams = new List<string>();
                loParams.Add(oResumeMinute.MinuteHeader.MINUTES_ID.ToString());
                loMinutesDetails = new DataSet();
                loMinutesDetails = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, CEnumerator.SQL_Statements.SEL_MINUTES, loParams));
                if (loMinutesDetails == null ||
                    loMinutesDetails.Tables.Count < 1 ||
                    loMinutesDetails.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                       (int)CEnumerator.Messages.no_such_minutes_found, null), "", 43, oResumeMinute.MinuteHeader.MINUTES_ID.Value);
                    return lRetCode;
                }
                lsMinuteHeader = loMinutesDetails.Tables[0].Rows[0]["DESCRIPTION"].ToString();
                Int32.TryParse(loMinutesDetails.Tables[0].Rows[0]["MINUTES_STATUS"].ToString(), out liMinutesStatus);
                // Only minutes in DecisionHeld can be resumed; anything else stops validation at
                // once.
                if (liMinutesStatus != (int)CEnumerator.DecisionStatus.DecisionHeld)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                       (int)CEnumerator.Messages.minutes_not_on_hold, null), "", 43, oResumeMinute.MinuteHeader.MINUTES_ID.Value, lsMinuteHeader);
                    return lRetCode;
                }

                loSQLProperties = new List<string>();
                loParams = new List<string>();
                loParams.Add("N*_NCS_SINGLE_QUOTES_*" + (moBaton.bIsGuestLogin ? moBaton.sGuestAuthenticationId: moBaton.msLoginName) + "*_NCS_SINGLE_QUOTES_*");
                loParams.Add(oResumeMinute.MinuteHeader.MINUTES_ID.ToString());
                loSQLProperties.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, CEnumerator.SQL_Statements.SEL_ACTION_OF_MINUTES, loParams));
                loParams = new List<string>();
                loParams.Add(loMinutesDetails.Tables[0].Rows[0]["MEETING_ID"].ToString());
                loParams.Add((moBaton.bIsGuestLogin ? moBaton.sGuestAuthenticationId : moBaton.msLoginName));
                loSQLProperties.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, CEnumerator.SQL_Statements.SEL_ATTENDANCEID, loParams));
                loParams = new List<string>();
                loParams.Add(oResumeMinute.MinuteHeader.MINUTES_ID.ToString());
                loParams.Add(((int)CEnumerator.MinutesStatusUpdateHistory.Hold).ToString()); //3 Held
                // Third query: the minutes' status-history rows for the Hold status, whose
                // ACTIONEE and USER_NAME columns identify who held them.
                loSQLProperties.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, CEnumerator.SQL_Statements.SEL_MINUTE_STATUS_TRACK_BEFORE_HOLD, loParams));
                // Tables[0] holds the user's actions, Tables[1] the user's attendance and
                // Tables[2] the hold history, in the order the statements were added.
                loDs = oDbManager.GetData(loSQLProperties);
                // Reports missing resume permission when there is no result, or when exactly two
                // tables come back with neither action nor attendance rows.
                if (loDs == null || 
                    ((loDs != null && loDs.Tables.Count == 2) && 
                    (loDs.Tables[0].Rows.Count == 0 && loDs.Tables[1].Rows.Count == 0)))
                {                    
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                       (int)CEnumerator.Messages.no_minutes_action_resume_permission, null), "", 43, oResumeMinute.MinuteHeader.MINUTES_ID.Value, lsMinuteHeader);
                    return lRetCode;
                }
                else if (loDs.Tables[2].Rows.Count > 0 && loDs.Tables[1].Rows.Count < 1)
                {
                    // Single quotes are doubled for the DataTable.Select filter syntax, and a null
                    // user becomes an empty string; for example, O'Neil becomes
                    // ACTIONEE='O''Neil'.
                    if (loDs.Tables[2].Select("ACTIONEE='" + ((moBaton.bIsGuestLogin ? moBaton.sGuestAuthenticationId : moBaton.msLoginName) ?? string.Empty).Replace("'", "''") + "'").Length < 1)
                    {
                        loFilterField = new List<string>();
                        // The message names the first hold-history row's USER_NAME as the holder.
                        loFilterField.Add(loDs.Tables[2].Rows[0]["USER_NAME"].ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                           (int)CEnumerator.Messages.minute_held_by_another_user, loFilterField), "", 43, oResumeMinute.MinuteHeader.MINUTES_ID.Value, lsMinuteHeader);
                        return lRetCode;
                    }
                }
                else if (loDs.Tables.Count == 3 && 
                    loDs.Tables[1].Rows.Count > 0 && 
                    loDs.Tables[0].Rows.Count == 0 )
                {
                    if (Int32.TryParse(loDs.Tables[1].Rows[0]["USER_STATUS"].ToString(), out liUserStatus))
                    {
                        if (liUserStatus != (int)CEnumerator.UserStatus.Present)
                        {
                            loFilterField = new List<string>();
                            loFilterField.Add("resuming");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                               (int)CEnumerator.Messages.user_can_not_take_minute_action, loFilterField), "", 43, oResumeMinute.MinuteHeader.MINUTES_ID.Value, lsMinuteHeader);
                            return lRetCode;
                        }
                    }
                }
                else if (loDs.Tables[2].Rows.Count < 1 && loDs.Tables[1].Rows.Count < 1)
                {                    
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                       (int)CEnumerator.Messages.irregular_minute_resume_permission, null), "", 43, oResumeMinute.MinuteHeader.MINUTES_ID.Value, lsMinuteHeader);
                    return lRetCode;
                }
                else if ((loDs.Tables[0].Rows.Count > 0) && 
                    (Int32.TryParse(loDs.Tables[0].Rows[0]["STATUS"].ToString(), out liStatus) && liStatus == 1))
                {                    
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                       (int)CEnumerator.Messages.minutes_already_part_of_held_meeting, loParams), "", 43, oResumeMinute.MinuteHeader.MINUTES_ID.Value, lsMinuteHeader);
                    return lRetCode;
                }
                // Reached when no branch above returned, including the case where the user is the
                // recorded holder.
                lRetCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                loParams = new List<string>();
                loParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic,
                    (int)CEnumerator.Messages.system_error, loParams));
            }
            finally
            {
                // Runs after every early return as well, so the exit diagnosis always pairs with
                // the entry one.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDbManager = null;
                loParams = null;
                loFilterField = null;
                loSQLProperties = null;
                loMinutesDetails = null;
                loDs = null;
                new DataSet();
            }
            return lRetCode;
        }
    }
}
