/*
 * Decides whether a time log may be submitted under the submission-locking rules, and assigns and
 * checks group ids for multi-row saves. CanSubmitTimeSheet finds a lock start date and a
 * submission mode from the user's calendar and the time setup configuration. It then runs a query
 * for the period before the log's day and answers false, with an error message, when any returned
 * row has a null TL_DATE. GenerateGroup rewrites the GROUP_ID values of the caller's input rows in
 * place, and GetGroupID draws fresh group ids directly. CheckGroupOperationPossible compares the
 * first input row's shared fields with the stored logs of its group and refuses with Failure when
 * any stored log differs. Every method records problems in moBaton.Messages and calls CDiagnostics
 * on entry and again on exit inside finally.
 */
#region NameSpaces
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_Shared;
#endregion
namespace PelvaNix
{
    public partial class CTimeSheet
    {
        /// <summary>
        /// Answers true unless submission locking applies and the mode's query returns a row with a
        /// null TL_DATE. Most paths that find nothing to check return true early. There is no catch
        /// block, so a database or parse exception passes through finally to the caller.
        /// </summary>
        public bool CanSubmitTimeSheet(int iTLID)
        {
            // oRet is never changed; each refusal returns false directly, so the final return
            // always gives true.
            bool oRet = true;//Submission Possible true/false
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CUtility oUtility = null;


            List<string> moInput, moParam;
            DataSet moTLDS, moConfigDS;

            DataSet moDS = null;
            DataSet moSubmissionDs = null;

            // Starts at -1 for "not found". int.TryParse writes 0 on a non-numeric value, so both
            // results fall under the "<= 0" tests: the SYS_CONFIG fallback, and the early true
            // return when no calendar is found.
            int iCalendarId = -1;
            // -1 means unresolved, 0 means locking is off, and 1 to 3 is the submission mode. A
            // value left at -1 gets past the early-return test but matches none of the mode
            // branches, so the method answers true.
            int iMode = -1;
            int iSubmissionLock = 0;
            int iSubmissionMode = 0;

            // The day from which locking applies. The calendar's WITH_VALID_FROM is taken first,
            // and LOCK_EFFECT_FROM fills it only when the calendar gave none; with no date at all
            // the method answers true.
            DateTime? EffectFrom = null;

            DateTime moTLDate;
            DateTime moTLModifyDate;
            DateTime moWeekCreationDate;
            DateTime moCreationDate;

            // Week of year, week within month and month of the log's day, filled by the
            // CalendarYear query; they stay -1 when that query returns no row.
            int iWeekCount = -1;
            int iWeekMonthCount = -1;
            int iMonthCount = -1;
            int iMonthDayCount = -1;
            int iWeekType = -1;

            DataSet oSubWeekCalDs = new DataSet();
            // Receives the log's ENABLE_TIMESHEET_LOCKING value; any value above 0 ends the method
            // with true before configuration is read.
            int iIsDefaultTimesheetCreated = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBManager = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);
                moParam = new List<string>();


                #region Calendar
                moDS = new DataSet();
                moInput = new List<string>();
                moParam.Add(moBaton.msLoginName.ToString());
                // Calendar of the logged-in user, with the result narrowed to CALENDAR_ID and
                // WITH_VALID_FROM.
                moInput.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.RESCMGMT, (int)CEnumerator.SQL.TimeSheet.GetCalendarId, moParam), "CALENDAR_ID, WITH_VALID_FROM"));
                moDS = oDBManager.GetData(moInput);
                if (moDS != null && moDS.Tables.Count > 0 && moDS.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(moDS.Tables[0].Rows[0]["CALENDAR_ID"].ToString(), out iCalendarId);
                    if (moDS.Tables[0].Rows[0]["WITH_VALID_FROM"].ToString().Length > 0)
                    {
                        // DateTime.TryParse gives DateTime.MinValue on failure, and EffectFrom is
                        // still set. A non-empty but unparsable value therefore acts as a lock
                        // start earlier than any log.
                        DateTime.TryParse(moDS.Tables[0].Rows[0]["WITH_VALID_FROM"].ToString(), out moWeekCreationDate);
                        EffectFrom = moWeekCreationDate;
                    }
                }

                moInput = new List<string>();
                oSubWeekCalDs = new DataSet();
                moParam = new List<string>();
                moParam.Add(iTLID.ToString());
                // Details of the log being submitted, looked up by iTLID.
                moInput.Add(CSQLManager.GetSQL(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.SQL.TimeSheet.GetTimeSheetDetails, moParam));
                oSubWeekCalDs = oDBManager.GetData(moInput);
                if (oSubWeekCalDs != null && oSubWeekCalDs.Tables.Count > 0 && oSubWeekCalDs.Tables[0].Rows.Count > 0)
                {
                    // Only the first row is read; a missing row or a value of 0 lets the checks
                    // continue.
                    int.TryParse(oSubWeekCalDs.Tables[0].Rows[0]["ENABLE_TIMESHEET_LOCKING"].ToString(), out iIsDefaultTimesheetCreated);
                    if (iIsDefaultTimesheetCreated > 0)
                    {
                        return oRet;
                    }
                }

                // When the user has no usable calendar, the system-wide CALENDAR_ID from
                // SYS_CONFIG is used instead.
                if (iCalendarId <= 0)
                {
                    oDBManager.GetFieldValue<int>("SYS_CONFIG", "CALENDAR_ID", ref iCalendarId);
                }

                moInput = new List<string>();
                // The time setup configuration supplies the locking switch, the lock start date
                // and the submission mode, narrowed to those three fields.
                moInput.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.SQL.TimeSheet.Config), "ENABLE_SUBMISSION_LOCKING,LOCK_EFFECT_FROM,SUBMISSION_MODE"));
                moConfigDS = oDBManager.GetData(moInput);
                if (moConfigDS != null && moConfigDS.Tables.Count > 0 && moConfigDS.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(moConfigDS.Tables[0].Rows[0]["ENABLE_SUBMISSION_LOCKING"].ToString(), out iSubmissionLock);
                    int.TryParse(moConfigDS.Tables[0].Rows[0]["SUBMISSION_MODE"].ToString(), out iSubmissionMode);
                    // Locking 1 with mode 1, 2 or 3 copies the mode; locking 1 with any other mode
                    // leaves -1. Any locking value other than 1 gives 0. With no configuration
                    // row, iMode stays -1.
                    if (iSubmissionLock == 1)
                    {
                        if (iSubmissionMode == 1)
                        {
                            iMode = 1;
                        }
                        else if (iSubmissionMode == 2)
                        {
                            iMode = 2;
                        }
                        else if (iSubmissionMode == 3)
                        {
                            iMode = 3;
                        }
                    }
                    else
                    {
                        iMode = 0;
                    }

                    // moWeekCreationDate is reused here; it changes EffectFrom only when the
                    // calendar supplied no date.
                    if (moConfigDS.Tables[0].Rows[0]["LOCK_EFFECT_FROM"].ToString().Length > 0)
                    {
                        DateTime.TryParse(moConfigDS.Tables[0].Rows[0]["LOCK_EFFECT_FROM"].ToString(), out moWeekCreationDate);
                        if (EffectFrom == null)
                        {
                            EffectFrom = moWeekCreationDate;
                        }
                    }
                }

                // Without a lock start date there is nothing to enforce.
                if (EffectFrom == null)
                {
                    return oRet;
                }

                moInput = new List<string>();
                moTLDS = new DataSet();
                moParam = new List<string>();
                moParam.Add(iTLID.ToString());
                // The parameters are the log id, the client's UTC offset string and the lock start
                // as yyyy/MM/dd in invariant culture, so the date text does not vary with the
                // server's culture.
                moParam.Add(oUtility.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));
                // EffectFrom goes through its string form into moCreationDate, a non-nullable copy
                // used for formatting.
                DateTime.TryParse(EffectFrom.ToString(), out moCreationDate);
                moParam.Add(moCreationDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                moInput.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.SQL.TimeSheet.GetTLEnterDate, moParam), "TL_ID, TL_DATE,EFFECT_FROM"));
                moTLDS = oDBManager.GetData(moInput);
                // If no log row comes back, nothing can be checked and submission is allowed.
                if (moTLDS == null || moTLDS.Tables.Count == 0 || moTLDS.Tables[0].Rows.Count == 0)
                {
                    return oRet;
                }
                DateTime.TryParse(moTLDS.Tables[0].Rows[0]["TL_DATE"].ToString(), out moTLDate);
                // Formatting to yyyy/MM/dd and parsing back drops the time of day, so a TL_DATE at
                // 17:30 becomes midnight of the same day. All later comparisons and queries use
                // that day value.
                DateTime.TryParse(moTLDate.ToString("yyyy/MM/dd"), out moTLModifyDate);
                #endregion
                // Three early answers of true: still no calendar after both lookups, a log day
                // before the lock start (logs that predate the lock are never checked), or locking
                // switched off.
                if ((iCalendarId <= 0) || (moTLModifyDate < EffectFrom) || (iMode == 0))
                {
                    return oRet;
                }

                moInput = new List<string>();
                moParam = new List<string>();
                moParam.Add(iCalendarId.ToString());
                moParam.Add(moTLModifyDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                // CalendarYear places the log's day in the calendar. Its WEEK_YEAR, WEEK_MONTH and
                // MONTH values choose the previous period checked in modes 2 and 3.
                moInput.Add(CSQLManager.GetSQL(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.SQL.TimeSheet.CalendarYear, moParam));
                moConfigDS = oDBManager.GetData(moInput);
                if (moConfigDS != null && moConfigDS.Tables.Count > 0 && moConfigDS.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(moConfigDS.Tables[0].Rows[0]["WEEK_YEAR"].ToString(), out iWeekCount);
                    int.TryParse(moConfigDS.Tables[0].Rows[0]["WEEK_MONTH"].ToString(), out iWeekMonthCount);
                    int.TryParse(moConfigDS.Tables[0].Rows[0]["MONTH"].ToString(), out iMonthCount);
                }
                // Mode 1 sends LastCountWeek the login, calendar, log day, lock start and UTC
                // offset. A returned row with a null TL_DATE refuses submission with
                // Week_Left_InComplete.
                if (iMode == 1)
                {
                    DateTime.TryParse(EffectFrom.ToString(), out moCreationDate);
                    moInput = new List<string>();
                    moParam = new List<string>();
                    moParam.Add(moBaton.msLoginName);
                    moParam.Add(iCalendarId.ToString());
                    moParam.Add(moTLModifyDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                    moParam.Add(moCreationDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                    moParam.Add(oUtility.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));
                    moInput.Add(CSQLManager.GetSQL(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.SQL.TimeSheet.LastCountWeek, moParam));
                    moConfigDS = oDBManager.GetData(moInput);
                    if (moConfigDS != null && moConfigDS.Tables.Count > 0 && moConfigDS.Tables[0].Rows.Count > 0)
                    {
                        // DataTable.Select with "TL_DATE IS NULL" keeps only the rows that lack a
                        // date; rows that have one never block.
                        if (moConfigDS.Tables[0].Select("TL_DATE IS NULL").Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.TimeSheetMsg.Week_Left_InComplete, null), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unknown, null);
                            return false;
                        }
                    }
                }
                else if (iMode == 2)
                {
                    // Mode 2 branches on the calendar's WEEK_TYPE from CALENDAR_MASTER. moTLDS is
                    // reused here as the parameter set for the CALENDAR_ID filter.
                    DateTime.TryParse(EffectFrom.ToString(), out moCreationDate);
                    moTLDS = new DataSet();

                    CSQLManager.MakeParm(ref moTLDS, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.ADONUMERIC, iCalendarId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // GetFieldValue answers Failure when no row matches, as CTimeSheet.CanSubmitTimeSheet compares for the same read (Unknown is None).
                    if (oDBManager.GetFieldValue<int>("CALENDAR_MASTER", "WEEK_TYPE", ref iWeekType, moTLDS) == CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RESCMGMT, (int)CEnumerator.ResMgmt.SUBMISSION_UNABLETOFETCH, null), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unknown, null);
                        return false;
                    }
                    // For DefinedWeeks, the previous period is the week before the log's week,
                    // numbered within its month.
                    if (iWeekType == (int)CEnumerator.WeekType.DefinedWeeks)
                    {
                        // When the log falls in week 1 of its month, the previous week is the last
                        // week of the previous month. MaxMonthWeek is asked for that month's
                        // highest week number first.
                        if (iWeekMonthCount == 1)
                        {
                            moInput = new List<string>();
                            moParam = new List<string>();
                            // The previous month wraps at the year: month 1 gives month 12 with
                            // the log's year minus one, while month 5 gives month 4 of the same
                            // year.
                            moParam.Add((iMonthCount == 1 ? 12 : iMonthCount - 1).ToString());
                            moParam.Add((iMonthCount == 1 ? moTLModifyDate.Year - 1 : moTLModifyDate.Year).ToString());
                            moParam.Add(iCalendarId.ToString());
                            moParam.Add(moCreationDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

                            moInput.Add(CSQLManager.GetSQL(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.SQL.TimeSheet.MaxMonthWeek, moParam));
                            moConfigDS = oDBManager.GetData(moInput);
                            if (moConfigDS != null && moConfigDS.Tables.Count > 0 && moConfigDS.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(moConfigDS.Tables[0].Rows[0]["MAX_WEEK_MONTH"].ToString(), out iMonthDayCount);
                            }
                            // When MaxMonthWeek returns no row, iMonthDayCount stays -1; a
                            // non-numeric value makes it 0. In either case no check runs and
                            // submission is allowed.
                            if (iMonthDayCount > 0)
                            {
                                moInput = new List<string>();
                                moParam = new List<string>();
                                moParam.Add(moBaton.msLoginName);
                                moParam.Add(iCalendarId.ToString());
                                moParam.Add(moTLModifyDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                                moParam.Add(iMonthDayCount.ToString());
                                moParam.Add((iMonthCount == 1 ? 12 : iMonthCount - 1).ToString());
                                moParam.Add(moCreationDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                                moParam.Add(oUtility.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));

                                moInput.Add(CSQLManager.GetSQL(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.SQL.TimeSheet.LastCountMonthWeek, moParam));
                                moConfigDS = oDBManager.GetData(moInput);
                                if (moConfigDS != null && moConfigDS.Tables.Count > 0 && moConfigDS.Tables[0].Rows.Count > 0)
                                {
                                    if (moConfigDS.Tables[0].Select("TL_DATE IS NULL").Length > 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.TimeSheetMsg.Week_Month_Left_InComplete, null), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unknown, null);
                                        return false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Otherwise the previous week lies in the same month: week 3 of month
                            // 6 checks week 2 of month 6. Any returned row with a null TL_DATE
                            // refuses with Week_Month_Left_InComplete.
                            moInput = new List<string>();
                            moParam = new List<string>();
                            moParam.Add(moBaton.msLoginName);
                            moParam.Add(iCalendarId.ToString());
                            moParam.Add(moTLModifyDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                            moParam.Add((iWeekMonthCount - 1).ToString());
                            moParam.Add(iMonthCount.ToString());
                            moParam.Add(moCreationDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                            moParam.Add(oUtility.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));

                            moInput.Add(CSQLManager.GetSQL(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.SQL.TimeSheet.LastCountMonthWeek, moParam));
                            moConfigDS = oDBManager.GetData(moInput);
                            if (moConfigDS != null && moConfigDS.Tables.Count > 0 && moConfigDS.Tables[0].Rows.Count > 0)
                            {
                                if (moConfigDS.Tables[0].Select("TL_DATE IS NULL").Length > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.TimeSheetMsg.Week_Month_Left_InComplete, null), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unknown, null);
                                    return false;
                                }
                            }
                        }
                    }
                    else if (iWeekType == (int)CEnumerator.WeekType.DividedWeek)
                    {
                        // For DividedWeek, the previous period is week iWeekCount - 1 of the year
                        // via LastCountYearWeek, so week 10 checks week 9. A WEEK_TYPE matching
                        // neither kind runs no check and submission is allowed.
                        moInput = new List<string>();
                        moParam = new List<string>();
                        moParam.Add(moBaton.msLoginName);
                        moParam.Add(iCalendarId.ToString());
                        moParam.Add(moTLModifyDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        moParam.Add((iWeekCount - 1).ToString());
                        moParam.Add(moCreationDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        moParam.Add(oUtility.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));

                        moInput.Add(CSQLManager.GetSQL(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.SQL.TimeSheet.LastCountYearWeek, moParam));
                        moConfigDS = oDBManager.GetData(moInput);
                        if (moConfigDS != null && moConfigDS.Tables.Count > 0 && moConfigDS.Tables[0].Rows.Count > 0)
                        {
                            if (moConfigDS.Tables[0].Select("TL_DATE IS NULL").Length > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.TimeSheetMsg.Week_Month_Left_InComplete, null), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unknown, null);
                                return false;
                            }
                        }
                    }
                }
                else if (iMode == 3)
                {
                    // Mode 3 checks the previous month through LastCountMonth, using the same
                    // month-1-to-12 wrap, and refuses with Week_Year_Left_InComplete.
                    DateTime.TryParse(EffectFrom.ToString(), out moCreationDate);
                    moInput = new List<string>();
                    moParam = new List<string>();
                    moParam.Add(moBaton.msLoginName);
                    moParam.Add(iCalendarId.ToString());
                    moParam.Add(moTLModifyDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                    moParam.Add((iMonthCount == 1 ? 12 : iMonthCount - 1).ToString());
                    moParam.Add(moCreationDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                    moParam.Add(oUtility.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));
                    moInput.Add(CSQLManager.GetSQL(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.SQL.TimeSheet.LastCountMonth, moParam));
                    moConfigDS = oDBManager.GetData(moInput);
                    if (moConfigDS != null && moConfigDS.Tables.Count > 0 && moConfigDS.Tables[0].Rows.Count > 0)
                    {
                        if (moConfigDS.Tables[0].Select("TL_DATE IS NULL").Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.TimeSheetMsg.Week_Year_Left_InComplete, null), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unknown, null);
                            return false;
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early true returns and a thrown exception; the
                // assignments below only drop references.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oDBManager = null;
                moInput = null;
                moTLDS = null;
                moConfigDS = null;
                moDS = null;
                moParam = null;
                oUtility = null;
                oSubWeekCalDs = null;
            }
            return oRet;
        }

        /// <summary>
        /// This will generate the group id for the selected day 
        /// </summary>
        /// <param name="oDsInput">contains group infos</param>
        public CEnumerator.ReturnCode GenerateGroup(DataSet oDsInput)
        {
            // Changes the caller's INPUT_MAIN rows in place, because the DataSet object itself is
            // shared. Returns Success even when no row changes, and Unknown with a TIMESETUP ERROR
            // message when anything throws.
            var oDiagnostics = new CDiagnostics(ref moBaton);
            DataRow[] rows = null;
            List<string> moMsgList = null;
            DataTable GroupTable = null;
            int iGroup = 0;
            int iID = 0;
            int oID = -1;
            DataSet dsParam = null;
            CDBManager oDBManager = new CDBManager(ref moBaton); 
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Unknown;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // DataTableCollection returns null for a missing INPUT_MAIN table; reading Rows on
                // it then throws and ends in the catch block.
                if (oDsInput != null && oDsInput.Tables.Count > 0 && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0)
                {
                    GroupTable = null;
                    GroupTable = new DataTable();
                    // ToTable with distinct set to true keeps each GROUP_ID value once, so rows
                    // holding 5, 5 and 8 resolve group 5 and group 8 once each.
                    GroupTable = new DataView(oDsInput.Tables["INPUT_MAIN"]).ToTable(true, new string[] { "GROUP_ID" });
                    if (GroupTable != null && GroupTable.Rows.Count > 0)
                    {
                        for (int i = 0; i < GroupTable.Rows.Count; i++)
                        {
                            int.TryParse(GroupTable.Rows[i]["GROUP_ID"].ToString(), out iGroup);
                            // Zero, negative or non-numeric ids (TryParse gives 0) are left
                            // unchanged in the rows.
                            if (iGroup > 0)
                            {
                                // Reset for each group, so a result left from an earlier group
                                // cannot decide this one if the lookup writes nothing.
                                oID = -1;
                                dsParam = new DataSet();
                                CSQLManager.MakeParm(ref dsParam, "GROUP_ID", CEnumerator.DBManager.DataTypes.ADONUMERIC, iGroup.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // A positive GROUP_ID found in TSHT_TIME_LOGS means the group is
                                // already stored, so its id is kept. Otherwise GetNextID is asked
                                // for one new Group identifier.
                                oDBManager.GetFieldValue<int>("TSHT_TIME_LOGS", "GROUP_ID", ref oID, dsParam);
                                if (oID > 0)
                                {
                                    iID = oID;
                                }
                                else
                                {
                                    iID = GetNextID(CEnumerator.TimeSheet.Identifiers.Group, 1);
                                }
                                // The filter uses the id as sent by the caller, selecting every
                                // input row of this group.
                                rows = oDsInput.Tables["INPUT_MAIN"].Select("GROUP_ID=" + iGroup.ToString() + "");
                                if ( rows != null && rows.Length > 0)
                                {
                                   for (int j = 0; j < rows.Length; j++)
                                   {
                                      // Every selected row receives the resolved id, so rows that
                                      // shared a group id before still share one afterwards.
                                      rows[j]["GROUP_ID"] = iID;
                                   }

                                }
                            }
                        }
                    }
                }
                // Reached after all groups are processed, or at once when the input has no rows.
                oReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception Ex)
            {
                moMsgList = new List<string>();
                moMsgList.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.TimeSheetMsg.ERROR, moMsgList), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unknown, null);
                oReturn = CEnumerator.ReturnCode.Unknown;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                rows = null;
                GroupTable = null;
                moMsgList = null;
                oDBManager = null;
                dsParam = null;
            }
            return oReturn;
        }

        /// <summary>
        /// This will generate the group id for the selected day 
        /// </summary>
        /// <param name="iGroupID">Filter - Ref Send blank for Global GroupID get It</param>
        /// <param name="iCount">Filter - No. of ID need to identify for Global GroupID</param>
        public CEnumerator.ReturnCode GetGroupID(ref int iGroupID, int iCount = 1)
        {
            // Creates its own diagnostics and database manager for the call; the manager is
            // released in finally.
            var oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> moMsgList = null;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Unknown;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // iGroupID receives whatever GetNextID returns for the Group identifier and
                // iCount. If the call throws, the caller's value is left as it was and Unknown is
                // returned with a message.
                iGroupID = GetNextID(CEnumerator.TimeSheet.Identifiers.Group, iCount);
                oReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception Ex)
            {
                moMsgList = new List<string>();
                moMsgList.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.TimeSheetMsg.ERROR, moMsgList), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unknown, null);
                oReturn = CEnumerator.ReturnCode.Unknown;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                moMsgList = null;
                oDBManager = null;
            }
            return oReturn;
        }

        /// <summary>
        /// This will return whether values can be saved for multi selection enables
        /// </summary>
        /// <param name="oDsInput">Contains details to check multi save possible or not</param>
        public CEnumerator.ReturnCode CheckGroupOperationPossible(ref DataSet oDsInput)
        {
            // A refusal answers Failure, the one code its callers (CTimeSheet.ValidateCreateTimeSheet, CTimeSheet.ValidateUpdateTimesheet) compare with (Unknown is None).
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.Failure;
            // Returns None when there is nothing to compare, Success when no stored log of the
            // group differs, and Failure when one does or when an exception occurs.
            var oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            int iGroup = 0;
            int iTLID = 0;
            int iCount = 0;
            bool bAdd = true;
            string sName = string.Empty;
            string sWhr = string.Empty;
            string sSQL = string.Empty;
            DataSet oDs = null;
            List<string> oParam = null;
            List<string> moMsgList = null;
            DataSet dsParam = null;
            int iOldGroup = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                // Returns None for an empty input, a missing INPUT_MAIN row or a missing GROUP_ID
                // column. A missing INPUT_MAIN table throws here and ends as Failure in the catch
                // block.
                if (oDsInput == null || oDsInput.Tables.Count == 0 || oDsInput.Tables["INPUT_MAIN"].Rows.Count == 0 || oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GROUP_ID") != true)
                {
                    oReturn = CEnumerator.ReturnCode.None;
                    return oReturn;
                }
                // A TL_ID column switches from adding a new log to editing a stored one. Only the
                // first row is read for ids and field values.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TL_ID"))
                {
                    bAdd = false;
                }
                if (bAdd == false)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(), out iTLID);
                }
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_ID"].ToString(), out iGroup);
                // iTLID can be positive only in edit mode. The log's stored group then goes into
                // iOldGroup, which stays 0 when no row matches.
                if(iTLID > 0)
                {
                    dsParam = new DataSet();
                    CSQLManager.MakeParm(ref dsParam, "TL_ID", CEnumerator.DBManager.DataTypes.ADONUMERIC, iTLID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    oDBManager.GetFieldValue<int>("TSHT_TIME_LOGS", "GROUP_ID", ref iOldGroup, dsParam);
                }
                // Adding needs a positive group id; without one there is no group to be consistent
                // with.
                if (bAdd && iGroup <= 0)
                {
                    oReturn = CEnumerator.ReturnCode.None;
                    return oReturn;
                }
                // Editing needs both a positive group id and a positive log id, otherwise the
                // answer is None.
                if (bAdd == false)
                {
                    if (iGroup <= 0 || iTLID <= 0)
                    {
                        oReturn = CEnumerator.ReturnCode.None;
                        return oReturn;
                    }
                }
                // Builds sWhr from the first row. Each non-empty column outside the excluded time,
                // id and flag columns becomes "COLUMN <> value", and the parts are joined with OR,
                // so the condition holds for any stored log that differs on at least one shared
                // field. Example: PROJECT_ID = 7 gives " PROJECT_ID <> 7", and a following string
                // column adds " OR" with its own test. DBNull values convert to empty strings and
                // are skipped.
                for (int i = 0; i < oDsInput.Tables["INPUT_MAIN"].Columns.Count; i++)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0][(oDsInput.Tables["INPUT_MAIN"].Columns[i])].ToString().Length > 0 && !(oDsInput.Tables["INPUT_MAIN"].Columns[i].ColumnName == "TL_ID") && !(oDsInput.Tables["INPUT_MAIN"].Columns[i].ColumnName == "TL_DATE") && !(oDsInput.Tables["INPUT_MAIN"].Columns[i].ColumnName == "START_TIME") && !(oDsInput.Tables["INPUT_MAIN"].Columns[i].ColumnName == "END_TIME") && !(oDsInput.Tables["INPUT_MAIN"].Columns[i].ColumnName == "DURATION") && !(oDsInput.Tables["INPUT_MAIN"].Columns[i].ColumnName == "GROUP_ID") && !(oDsInput.Tables["INPUT_MAIN"].Columns[i].ColumnName == "PROCESS_ID") && !(oDsInput.Tables["INPUT_MAIN"].Columns[i].ColumnName == "IS_BOOKING") && !(oDsInput.Tables["INPUT_MAIN"].Columns[i].ColumnName == "TIME_ZONE_ID") && !(oDsInput.Tables["INPUT_MAIN"].Columns[i].ColumnName == "IS_OVERTIME"))
                    {
                        // == Collecting MultiSelectionFields
                        if (oDsInput.Tables["INPUT_MAIN"].Columns[i].DataType == typeof(String))
                        {
                            // String columns wrap the value in the literal marker token on both
                            // sides; other types insert the value text bare.
                            sName = oDsInput.Tables["INPUT_MAIN"].Columns[i].ColumnName + " <> " + "*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_MAIN"].Rows[0][(oDsInput.Tables["INPUT_MAIN"].Columns[i])].ToString() + "*_NCS_SINGLE_QUOTES_*";
                        }
                        else
                        {
                            sName = oDsInput.Tables["INPUT_MAIN"].Columns[i].ColumnName + " <> " + oDsInput.Tables["INPUT_MAIN"].Rows[0][(oDsInput.Tables["INPUT_MAIN"].Columns[i])].ToString();
                        }
                        if (sWhr.Length > 0)
                        {
                            sWhr = sWhr + " OR " + sName + "";
                        }
                        else
                        {
                            sWhr = sWhr + " " + sName + "";
                        }
                    }
                }
                oDs = new DataSet();
                // When no column qualifies, no query runs and the result is Success.
                if (sWhr.Length > 0)
                {
                    oParam = new List<string>();
                    oParam.Add(iGroup.ToString());
                    oParam.Add(sWhr);
                    // Adding, or moving a log into a different group, compares with every log of
                    // the group whose STATUS is not -9. A stored group of 0 from a log that was
                    // not found counts as a move. Editing within the same group, say group 12
                    // stored as 12, compares only with logs of STATUS 1, 2 or 4.
                    if (bAdd == true || iGroup != iOldGroup)
                    {
                        oParam.Add("AND (STATUS <> -9)");
                    }
                    else
                    {
                        oParam.Add("AND (STATUS = 1 OR STATUS = 2 OR STATUS = 4)");
                    }
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.SQL.TimeSheet.CheckMultiSelection, oParam);
                    oDs = new DataSet();
                    oDs = oDBManager.GetData(sSQL);
                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        // CNT is the number of matching logs; any count above 0 refuses the save,
                        // with the add or edit message chosen by bAdd.
                        int.TryParse(oDs.Tables[0].Rows[0]["CNT"].ToString(), out iCount);
                        if (iCount > 0)
                        {
                            if (bAdd == true)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.TimeSheetMsg.Add_Multi_Save_Restrictions, null), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unknown, null);
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESETUP, (int)CEnumerator.TimeSheetMsg.Edit_Multi_Save_Restrictions, null), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unknown, null);
                            }
                            // oReturn still holds its starting Failure, which is what callers test
                            // for.
                            return oReturn;
                        }
                    }
                }
                oReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception Ex)
            {
                moMsgList = new List<string>();
                moMsgList.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILLING, (int)CEnumerator.TimeSheetMsg.ERROR, moMsgList), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unknown, null);
                // Any exception is reported with its message text and answered as Failure, the
                // same code as a refusal.
                oReturn = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // Runs on every return path, including the None and Failure returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDs = null;
                oDBManager = null;
                oParam = null;
                moMsgList = null;
                dsParam = null;
            }

            return oReturn;
        }
    }
}
