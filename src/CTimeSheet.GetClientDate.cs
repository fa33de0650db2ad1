/*
 * Decides whether a time log may be saved, using three checks and a date conversion that two of
 * them depend on. One check tests project locking against a lower submission limit, one tests a
 * duration against the remaining daily, weekly and monthly overtime, and one tests whether a list
 * of time log ids are all overtime logs. GetClientDate converts a server time into the client's
 * date. Each method builds a positional string list, gets SQL text from CSQLManager by a TimeSheet
 * command number, runs it through a new CDBManager and reads named columns from the first row
 * only. They share moBaton: its client time zone and user id feed the queries, and their messages,
 * including caught exceptions reported as Fatal, go into its Messages. Each return code starts as
 * Failure and becomes Success only on an explicit path.
 */
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    /// <summary>
    /// Class to manage programs concerned with the Module TimeSheet
    /// </summary>
    public partial class CTimeSheet
    {
        #region Web Methods

        /// <summary>
        /// Method to validate NBD (Non Billable Day) Locking
        /// </summary>
        /// <param name="dtLogDate"></param>
        /// <param name="iOrderId"></param>
        /// <param name="iTimeZone"></param>
        /// <returns>ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateTimeLogBasedProjectLocking(DateTime dtLogDate, int iOrderId, int iTimeZone)
        {
            // Wrench diagnosis
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // The diagnosis opened here is closed in the finally block, so every return inside the
            // try, the early ones included, still closes it.
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Open);

            // declare reference objects
            CDBManager objDBMgr;

            // Declare return value
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            string sSQL = string.Empty;
            string sInputs = string.Empty;
            string sParams = string.Empty;
            string sOutput = string.Empty;
            List<string> sa = null, ca = null;
            int iIsValid = -1;
            DataSet oDataSet = null;
            string sLowerLimit = string.Empty;
            DataSet oLogDataSet = null;
            DateTime dtLowerLimit = DateTime.Now;

            CTools objTools = new CTools(ref moBaton);

            DateTime dtClientDate = default(DateTime);

            CUtility objUtl = new CUtility(ref moBaton);

            try
            {
                // create new database object
                objDBMgr = new CDBManager(ref moBaton);
                // An order id of zero or below means no order was chosen, so the user is told and
                // Failure is returned before any query runs.
                if (iOrderId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, CEnumerator.TimeSheetMessage.ORDER_NOT_SELECTED, null, CEnumerator.MessageType.Info));
                    return eRetVal;
                }
                // Convert server time based on Client Timezone

                if (GetClientDate(dtLogDate, ref dtClientDate, iTimeZone) != CEnumerator.ReturnCode.Success || dtClientDate == default(DateTime))
                {
                    // GetClientDate returns Success even when its query yields no CL_DATE row and
                    // leaves dtClientDate untouched. Because dtClientDate starts as
                    // default(DateTime), the second test catches that case, and the check fails
                    // without adding a message of its own.
                    return eRetVal;
                }
                // Initialize the recordset object
                oDataSet = new DataSet();

                // Initialize the results variable
                sSQL = string.Empty;

                // The parameters go in list order: the client-local day without its time, the
                // order id, the time zone id as passed in, and the UTC offset text for the client
                // time zone held in moBaton.
                ca = new List<string>();
                // InvariantCulture keeps the '/' separators literal; under another culture the
                // custom '/' would become that culture's date separator.
                ca.Add(dtClientDate.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
                ca.Add(iOrderId.ToString());
                ca.Add(iTimeZone.ToString());
                ca.Add(objUtl.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));
                sSQL = CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: (int)CEnumerator.TimeSheetSQLCommand.VALIDATE_TIMELOG_BASED_PROJECT_LOCKING, forParams: ca);

                oDataSet = objDBMgr.GetData(sSQL, false);

                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    // A missing or non-numeric IS_VALID parses to 0, so only an exact 1 counts as
                    // unlocked and any other value goes on to the threshold check.
                    int.TryParse(oDataSet.Tables[0].Rows[0]["IS_VALID"].ToString(), out iIsValid);
                    if (iIsValid == 1)
                    {
                        // Indicates no NBD locking
                        eRetVal = CEnumerator.ReturnCode.Success;
                    }
                    else
                    {
                        if (oDataSet.Tables[0].Rows[0]["LOWER_LIMIT"] != null)
                        {
                            DateTime.TryParse(oDataSet.Tables[0].Rows[0]["LOWER_LIMIT"].ToString(), out dtLowerLimit);
                        }

                        // Check if you have fillups greater than lower limit. if yes let them save them.
                        // Else give message.
                        oLogDataSet = new DataSet();

                        // Initialize the results variable
                        sSQL = string.Empty;

                        // The second query is keyed by order, by the signed-in user from
                        // moBaton.iUserId and by dtLogDate as passed in, not by the
                        // client-converted day used above.
                        ca = new List<string>();
                        ca.Add(iOrderId.ToString());
                        ca.Add(moBaton.iUserId.ToString());
                        ca.Add(dtLogDate.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));

                        sSQL = CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: (int)CEnumerator.TimeSheetSQLCommand.LAST_TIMESHEET_LOCKED_BEYOND_PROJECT_SUBMISSION_THRESHOLD, forParams: ca);

                        oLogDataSet = objDBMgr.GetData(sSQL, false);

                        // Any row lets the save go on with Success; an empty or missing result
                        // blocks the log and shows the user the lower limit.
                        if (oLogDataSet == null || oLogDataSet.Tables.Count == 0 || oLogDataSet.Tables[0].Rows.Count == 0)
                        {
                            if (oDataSet.Tables[0].Rows[0]["LOWER_LIMIT"] != null)
                            {
                                // sLowerLimit stays empty when this column is null, so the message
                                // then gets an empty argument.
                                sLowerLimit = objTools.FormatDate(oDataSet.Tables[0].Rows[0]["LOWER_LIMIT"].ToString(), CEnumerator.Utilities.CustomDateFormat.DD_MM_YYYY_HH_MM_SS_TT);
                            }
                            sa = new List<string>();
                            sa.Add(sLowerLimit);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, CEnumerator.TimeSheetMessage.SUBMITTTED_BEYOND_PROJ_SUBMISSION_LIMIT, sa, MessageType.Info));
                            return eRetVal;
                        }
                        // This Success is returned by the final return statement, after the
                        // finally block has run.
                        eRetVal = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // No row from the locking query means no locking applies to this order and
                    // date, so the log passes.
                    eRetVal = ReturnCode.Success;
                    return eRetVal;
                }

            }
            catch (Exception omException)
            {
                // call error formatter class
                sa = new List<string>();
                // Any exception in the try, such as a failed query or a date that cannot be
                // parsed, becomes a Fatal message carrying the exception text, and eRetVal stays
                // Failure.
                sa.Add(omException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, CEnumerator.CommonMessage.TAKE_SCREENSHOT_AND_SEND_IT_TO_YOUR_SUPPORT_PERSON, sa, CEnumerator.MessageType.Fatal));
            }
            finally
            {
                // Wrench diagnosis
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Close);

                // destroy both objects
                oDiag = null;
                objDBMgr = null;
                sa = null;
                ca = null;
                oDataSet = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Method to validate the duration against the remaining daily, weekly or monthly overtime limits
        /// </summary>
        /// <param name="dDuration"></param>
        /// <param name="iUserId"></param>
        /// <param name="dtLogDate"></param>
        /// <param name="iOperationId"></param>
        /// <param name="iTLId"></param>
        /// <param name="iTimeZone"></param>
        /// <returns>ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateBasedOnCalendarOverTimeHrs(decimal dDuration, int iUserId, DateTime dtLogDate,
            int iOperationId, int iTLId, int iTimeZone)
        {
            // Wrench diagnosis
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Open);

            // declare reference objects
            CDBManager objDBMgr;

            // Declare return value
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            string sSQL = string.Empty;
            string sInputs = string.Empty;
            string sParams = string.Empty;
            string sOutput = string.Empty;
            List<string> sa = null;
            int iIsValid = -1;
            DataSet oDataSet = null;
            // These hold the remaining hours for the day, week and month. Each stays 0 if its
            // column is missing or not a number, so that period rejects any positive duration
            // whenever its limit column has text.
            decimal dRemCalDurationConfig = 0, dRemWeekCalDurationConfig = 0, dRemMonthCalDurationConfig = 0; ;
            // The limits are kept as raw text because they are tested for presence before parsing
            // and are passed unchanged into the messages.
            string sDailyLimit = "0", sWeeklyLimit = "0", sMonthlyLimit = "0";
            int iFlgIsSumbmissionLockingEnabled = 0;
            List<string> ca = new List<string>();

            decimal dLimit;

            CUtility objUtl = new CUtility(ref moBaton);
            DateTime dtClientDate = default(DateTime);
            int iSubmissionLockingMode = 0;
            try
            {
                // create new database object
                objDBMgr = new CDBManager(ref moBaton);

                // A negative duration or an unset log date fails before any lookup; a zero
                // duration is allowed through.
                if (iUserId.ToString().Length == 0 || dDuration < 0 || dtLogDate == DateTime.MinValue)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, CEnumerator.TimeSheetMessage.NO_VALUES_TO_DELETE, null, CEnumerator.MessageType.Info));
                    return eRetVal;
                }

                // As in the locking check, a default dtClientDate after a Success call means no
                // client date was found, and the method fails with no message of its own.
                if (GetClientDate(dtLogDate, ref dtClientDate, iTimeZone) != CEnumerator.ReturnCode.Success || dtClientDate == default(DateTime))
                {
                    return eRetVal;
                }
                // Initialize the results variable
                sSQL = string.Empty;

                // The parameters go in list order: user id, client-local day, time log id, and the
                // UTC offset text of the client time zone in moBaton.
                ca = new List<string>();
                ca.Add(iUserId.ToString());
                ca.Add(dtClientDate.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
                ca.Add(iTLId.ToString());
                ca.Add(objUtl.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));

                sSQL = CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet,
                     i: (int)CEnumerator.TimeSheetSQLCommand.DURATION_VALIDATION_WITH_CALENDAR_OVERTIME_CONFIG,
                     forParams: ca);

                oDataSet = new DataSet();
                oDataSet = objDBMgr.GetData(sSQL, false);

                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDataSet.Tables[0].Rows[0]["ENABLE_SUBMISSION_LOCKING"].ToString(), out iFlgIsSumbmissionLockingEnabled);
                    int.TryParse(oDataSet.Tables[0].Rows[0]["SUBMISSION_MODE"].ToString(), out iSubmissionLockingMode);

                    // Remaining calendar OT Configuration
                    decimal.TryParse(oDataSet.Tables[0].Rows[0]["REM_DAY_DURATION"].ToString(), out dRemCalDurationConfig);
                    decimal.TryParse(oDataSet.Tables[0].Rows[0]["REM_WEEK_DURATION"].ToString(), out dRemWeekCalDurationConfig);
                    decimal.TryParse(oDataSet.Tables[0].Rows[0]["REM_MONTH_DURATION"].ToString(), out dRemMonthCalDurationConfig);

                    // Get hours in SMP configurations
                    sDailyLimit = oDataSet.Tables[0].Rows[0]["HOURS_DAY"].ToString();
                    sWeeklyLimit = oDataSet.Tables[0].Rows[0]["HOURS_WEEK"].ToString();
                    sMonthlyLimit = oDataSet.Tables[0].Rows[0]["HOURS_MONTH"].ToString();

                    // Periods are tested in the order day, week, month, and the first one exceeded
                    // decides the message; a duration equal to the remaining hours passes.
                    // Example: a duration of 3 with 2 hours left today and HOURS_DAY "8" fails on
                    // the daily branch. With 5 left today but 1 left this week and HOURS_WEEK
                    // "40", it fails on the weekly branch instead.
                    if (dRemCalDurationConfig < dDuration && sDailyLimit != null && sDailyLimit.Length > 0) // Daily
                    {
                        // A limit that does not parse, or parses to zero or less, is reported as
                        // no overtime collection configured, with type Error rather than Info.
                        decimal.TryParse(sDailyLimit.ToString(), out dLimit);
                        if (dLimit <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, TimeSheetMessage.NO_OVERTIME_COLLECTION_IS_CONFIGURED, null, CEnumerator.MessageType.Error));
                        }
                        else if (oDataSet.Tables[0].Rows[0]["SESSION_HOURS"] != null && oDataSet.Tables[0].Rows[0]["SESSION_HOURS"].ToString().Length > 0)
                        {
                            // Any text in SESSION_HOURS selects the sessions-used message instead
                            // of the hours-used one.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, TimeSheetMessage.DAILY_OVERTIME_CONFIG_SESSIONS_FULLLY_USED, sa, CEnumerator.MessageType.Info));
                        }
                        else
                        {
                            sa = new List<string>();
                            sa.Add(sDailyLimit);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, TimeSheetMessage.DAILY_OVERTIME_CONFIG_HOURS_FULLLY_USED, sa, CEnumerator.MessageType.Info));
                        }
                        // Each exceeded-period branch ends in Failure, whichever message was
                        // added.
                        eRetVal = CEnumerator.ReturnCode.Failure;
                        return eRetVal;
                    }
                    else if (dRemWeekCalDurationConfig < dDuration && sWeeklyLimit != null && sWeeklyLimit.Length > 0) // Weekly
                    {
                        // This follows the same rule as the daily limit, without the session-hours
                        // case.
                        decimal.TryParse(sWeeklyLimit.ToString(), out dLimit);
                        if (dLimit <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, TimeSheetMessage.NO_OVERTIME_COLLECTION_IS_CONFIGURED, null, CEnumerator.MessageType.Error));

                        }
                        else
                        {
                            sa = new List<string>();
                            sa.Add(sWeeklyLimit);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, TimeSheetMessage.WEEKLY_OVERTIME_CONFIG_HOURS_FULLLY_USED, sa, CEnumerator.MessageType.Info));
                        }
                        eRetVal = CEnumerator.ReturnCode.Failure;
                        return eRetVal;
                    }
                    else if (dRemMonthCalDurationConfig < dDuration && sMonthlyLimit != null && sMonthlyLimit.Length > 0)// Monthly
                    {
                        decimal.TryParse(sMonthlyLimit.ToString(), out dLimit);
                        if (dLimit <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, TimeSheetMessage.NO_OVERTIME_COLLECTION_IS_CONFIGURED, null, CEnumerator.MessageType.Error));

                        }
                        else
                        {
                            sa = new List<string>();
                            sa.Add(sMonthlyLimit);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, TimeSheetMessage.MONTHLY_OVERTIME_CONFIG_HOURS_FULLLY_USED, sa, CEnumerator.MessageType.Info));
                        }
                        eRetVal = CEnumerator.ReturnCode.Failure;
                        return eRetVal;
                    }
                    else
                    {
                        // No period was exceeded, so the duration fits.
                        eRetVal = CEnumerator.ReturnCode.Success;
                        return eRetVal;
                    }
                }
                else
                {
                    // Without a configuration row nothing limits the duration, so it passes.
                    eRetVal = ReturnCode.Success;
                    return eRetVal;
                }

            }
            catch (Exception omException)
            {
                // call error formatter class
                sa = new List<string>();
                // The exception text becomes a Fatal message and the method returns Failure.
                sa.Add(omException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, CEnumerator.CommonMessage.TAKE_SCREENSHOT_AND_SEND_IT_TO_YOUR_SUPPORT_PERSON, sa, CEnumerator.MessageType.Fatal));
            }
            finally
            {
                // Wrench diagnosis
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Close);

                // destroy both objects
                oDiag = null;
                objDBMgr = null;
                sa = null;
                oDataSet = null;
                ca = null;
            }
            return eRetVal;
        }




        /// <summary>
        /// Checks whether all the given time logs are overtime logs
        /// </summary>
        /// <param name="sTlIds">Comma separated time log ids</param>
        /// <param name="IsOverTimeLogOnly">Set to 1 when all time logs are overtime logs, else 0</param>
        /// <returns>ReturnCode</returns>
        private CEnumerator.ReturnCode IsOverTimeLogOnly(string sTlIds, ref int IsOverTimeLogOnly)
        {
            // Wrench diagnosis
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Open);

            // declare reference objects
            CDBManager objDBMgr;

            // Declare return value
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            List<string> sa = new List<string>(), sb = null;
            DataSet oDataSet = null; int iCount = 0;

            try
            {
                // create new database object
                objDBMgr = new CDBManager(ref moBaton);
                // An empty id list sets the flag to 0 and still returns Success. A null list
                // throws, so the method ends in the catch block with Failure and the flag
                // unchanged.
                if (sTlIds.Length > 0)
                {
                    oDataSet = new DataSet();
                    sb = new List<string>();//Array of query

                    sa = new List<string>();
                    // Each id is parsed as a long and written back in invariant form, so "5, 7"
                    // reaches the query as "5,7" and the query receives only integer text and
                    // commas. An empty or non-numeric entry, as in "5,,7", throws FormatException,
                    // which the catch block turns into a Fatal message with Failure.
                    sa.Add(string.Join(",", sTlIds.Split(',').Select(sId => long.Parse(sId.Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture))));
                    sb.Add(CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: (int)CEnumerator.TimeSheetSQLCommand.IS_OVERTIME_LOG_ONLY, forParams: sa));

                    // This GetData overload takes the list of SQL statements rather than a single
                    // string.
                    oDataSet = objDBMgr.GetData(sb, false);
                    sb = new List<string>();

                    if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                    {
                        // CNT is read from the first row; a missing or non-numeric value leaves
                        // iCount at 0, which sets the flag to 0.
                        int.TryParse(oDataSet.Tables[0].Rows[0]["CNT"].ToString(), out iCount);
                    }
                    // The database count must match the number of distinct ids exactly. Example:
                    // "5,7,7" has 2 distinct ids, so CNT must be 2. Distinct runs on the trimmed
                    // strings, so "7" and " 7" count as one id, as the query receives them after
                    // trimming.
                    if (iCount != 0 && iCount == sTlIds.Split(',').Select(sId => sId.Trim()).Distinct().Count())
                    {
                        IsOverTimeLogOnly = 1;
                    }
                    else
                    {
                        IsOverTimeLogOnly = 0;
                    }
                }
                else
                {
                    IsOverTimeLogOnly = 0;
                }

                // Success only means the check ran; the answer is in the ref flag, not in the
                // return code.
                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception omException)
            {
                // call error formatter class
                sa = new List<string>();
                sa.Add(omException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, CEnumerator.CommonMessage.TAKE_SCREENSHOT_AND_SEND_IT_TO_YOUR_SUPPORT_PERSON, sa, CEnumerator.MessageType.Fatal));
            }
            finally
            {
                // Wrench diagnosis
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Close);

                // destroy both objects
                oDiag = null;
                objDBMgr = null;
                sa = null;
                oDataSet = null;
                sb = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Gets the Client date time based on the server date time
        /// </summary>
        /// <param name="dtTime"></param>
        /// <param name="dtClientDate"></param>
        /// <param name="iTimeZone"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetClientDate(DateTime dtTime, ref DateTime dtClientDate, int iTimeZone)
        {
            // Wrench diagnosis
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Open);

            // declare reference objects
            CDBManager objDBMgr;

            // Declare return value
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            List<string> sa = null, sError = null;
            DataSet oDataSet = null;
            string sSQL = string.Empty;
            TimeZoneInfo oInfo = TimeZoneInfo.Local;
            DataSet oValidateDataSet = new DataSet();
            DataSet oTZSet = new DataSet();
            string sTZOffset = string.Empty;
            try
            {
                // create new database object
                objDBMgr = new CDBManager(ref moBaton);
                CUtility objUtl = new CUtility(ref moBaton);

                if (dtTime.ToString().Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, CEnumerator.TimeSheetMessage.NO_VALUES_TO_DELETE, null, CEnumerator.MessageType.Info));
                    return eRetVal;
                }

                // A time zone id below 1 is replaced by the id found in TIME_ZONE_MASTER whose
                // TIME_ZONE_ID matches the client time zone in moBaton. iTimeZone is a value
                // parameter, so this lookup changes only the local copy and never the caller's
                // variable.
                if (iTimeZone < 1) // code added , if User check or saves a booking code in project for any value of date, from past to future
                {
                    oValidateDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oValidateDataSet, "TIME_ZONE_ID", CEnumerator.DBManager.DataTypes.Integer, moBaton.clientTimeZone.Id.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // The lookup's result code is discarded, so a failed lookup is not reported
                    // here, and the next query runs with whatever iTimeZone then holds.
                    _ = objDBMgr.GetFieldValue("TIME_ZONE_MASTER", "TIME_ZONE_INT_ID", ref iTimeZone, oValidateDataSet);

                }

                sa = new List<string>();
                oTZSet = new DataSet();
                sSQL = string.Empty;

                // The first query turns the time zone id into its offset text, read from
                // TIME_ZONE_OFFSET.
                sa.Add(iTimeZone.ToString());
                sSQL = CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: (int)CEnumerator.TimeSheetSQLCommand.GET_TIMEZONE_INFO_BY_ORDER_ID, forParams: sa);

                oTZSet = objDBMgr.GetData(sSQL, false);
                // With no row, sTZOffset stays empty and the conversion query below gets an empty
                // offset.
                if (oTZSet != null && oTZSet.Tables.Count > 0 && oTZSet.Tables[0].Rows.Count > 0)
                {
                    sTZOffset = oTZSet.Tables[0].Rows[0]["TIME_ZONE_OFFSET"].ToString();
                }

                sa = new List<string>();
                oDataSet = new DataSet();
                sSQL = string.Empty;
                sa = new List<string>();
                // The full server timestamp is sent in 24-hour invariant form, so 2:05 PM goes out
                // as 14:05:00; the query returns the converted value in CL_DATE.
                sa.Add(dtTime.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture));
                sa.Add(sTZOffset.ToString());
                sSQL = CSQLManager.GetSQL(enModule: CEnumerator.Modules.TimeSheet, i: (int)CEnumerator.TimeSheetSQLCommand.GET_CLIENTDATE_BASEDON_TIMEZONE, forParams: sa);

                oDataSet = new DataSet();
                oDataSet = objDBMgr.GetData(sSQL, false);

                // With no row, dtClientDate keeps the value the caller passed and Success is still
                // returned, which is why callers start it at default(DateTime) and test for that
                // value.
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    // Convert.ToDateTime parses with the current thread culture; text it cannot
                    // parse throws, and the method lands in the catch block and returns Failure.
                    dtClientDate = Convert.ToDateTime(oDataSet.Tables[0].Rows[0]["CL_DATE"].ToString());
                }

                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception omException)
            {
                // call error formatter class
                sa = new List<string>();
                // A failure here leaves dtClientDate as it was, so callers must stop on the return
                // code rather than on the date.
                sa.Add(omException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeSheet, CEnumerator.CommonMessage.TAKE_SCREENSHOT_AND_SEND_IT_TO_YOUR_SUPPORT_PERSON, sa, CEnumerator.MessageType.Fatal));
            }
            finally
            {
                // Wrench diagnosis
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Close);

                // destroy both objects
                oDiag = null;
                objDBMgr = null;
                sa = null;
                sError = null;
                oDataSet = null;
                oTZSet = null;
            }
            return eRetVal;
        }

        #endregion
    }
}
