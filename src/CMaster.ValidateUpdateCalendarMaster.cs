/*
 * Checks a calendar change before it is saved, running its tests in a fixed order: input data and
 * Add rights first, then the header's presence, then database lookups that the calendar id exists
 * and that no other id holds the same name. After that come the header values, the week rows with
 * their five sessions each and the gaps between neighbouring sessions, the hour limits, and the
 * holiday rows, which are checked against each other and against the holidays stored for this
 * calendar. Most failing checks add an error to the shared moBaton.Messages list and clear a local
 * flag, and the result is Success only if that flag is still set at the end. Any exception inside
 * the checks becomes message 1, and diagnosis entry and exit calls bracket the whole run.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region "Create - Calendar"
        /// <summary>
        /// Validates a calendar change before it is saved and returns Success only if every check
        /// passes. Most checks add an error to moBaton.Messages and carry on, so one call can
        /// report several problems. Three checks stop at once instead: bad input data, missing Add
        /// rights, and a missing header.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateCalendarMaster(CalendarMaster oCalendarMaster)
        {
            // Starts as Fail and is moved to Success in one place only, after all checks have run.
            // The early returns and the catch path leave it as Fail.
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Fail;
            // The helpers are each given a reference to moBaton, the same baton whose Messages
            // list this method fills with its errors.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            CTools oCTools = new CTools(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);

            // ds holds only the result of the calendar-id lookup. It is tested for rows and never
            // read further.
            DataSet ds = new DataSet();
            DataSet dsCalendar = new DataSet();
            DataSet dsWeek = new DataSet();
            DataSet dsHoliday = new DataSet();
            DataSet dsHolidayMaster = new DataSet();
            // dsCalendarMaster has two jobs in turn. First it is the parameter set for the
            // duplicate-name count, then it is replaced by the stored holidays of this calendar.
            // Each use assigns a new value, so neither depends on the other.
            DataSet dsCalendarMaster = new DataSet();
            // oMessageParams is rebuilt before each use: the calendar id for SQL 130, the id again
            // for SQL 207, and the exception text in the catch block.
            List<string> oMessageParams = null;
            // oWeekValidation carries the single text parameter for the message being added. A new
            // list is made for each such message, so no earlier text leaks into the next one.
            List<string> oWeekValidation = null;
            List<CMessage> oValidationMessages = new List<CMessage>();
            // Cleared by the checks that report an error and carry on. Nothing sets it back to
            // true, so one such failure anywhere fixes the outcome as Fail.
            bool blnValidationStatus = true;
            string strException = string.Empty;
            try
            {
                // Paired with the ExitFunction call in finally, so each entry is matched by one
                // exit on every path out of the method.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterFunction);

                // Input validation runs before the rights check. Its messages are copied onto the
                // baton only when there are any, so a failure that gives no messages still returns
                // Fail, just with nothing added here.
                if (!oCTools.ValidateInputData(oCalendarMaster, ref oValidationMessages))
                {
                    if (oValidationMessages != null && oValidationMessages.Count > 0)
                    {
                        moBaton.Messages.AddRange(oValidationMessages);
                    }
                    // Returning here happens before any database work, so input that fails this
                    // check causes no query.
                    return iReturnCode;
                }

                // CheckSecurity is asked, for the Common object group and the Calendar security
                // item, what access the baton's login name holds. The result is compared with Add
                // itself, not with a simple yes or no.
                CSecurity oCST = new CSecurity(ref moBaton);
                // Only the Add access level passes. Any other result returns Fail without adding a
                // message in this method.
                if (oCST.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.Common, (int)CEnumerator.Masters.Security.Calendar, CEnumerator.Masters.Security.Add, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Add)
                {
                    return iReturnCode;
                }

                // This check has to stay ahead of every header check, because everything below
                // reads calendarMasterHeader without testing it for null.
                if (oCalendarMaster == null || oCalendarMaster.calendarMasterHeader == null)
                {
                    blnValidationStatus = false;
                    // Message 2 is added and the method returns Fail at once, so none of the
                    // checks below report anything for this input.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 2), String.Empty,
                       -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                    return iReturnCode;
                }

                oMessageParams = new List<string>();
                // CALENDAR_ID.Value throws if the id is null. The catch below then reports the
                // exception as message 1 and returns Fail.
                oMessageParams.Add(oCalendarMaster.calendarMasterHeader.CALENDAR_ID.Value.ToString());
                // SQL 130 is built with the id as its only parameter. Only whether the result has
                // rows matters; no column of it is read.
                ds = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MasterBizLogic, 130, oMessageParams), false);

                // A calendar that isn't found adds message 415 but does not stop validation, so
                // later messages can appear alongside it.
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    blnValidationStatus = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 415), String.Empty,
                        -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                }
                // The name is turned into text before the length test, so an empty name skips the
                // duplicate search and adds no message here.
                if (oCalendarMaster.calendarMasterHeader.CALENDAR_NAME != null && oCalendarMaster.calendarMasterHeader.CALENDAR_NAME.ToString().Length > 0)
                {
                    // A fresh DataSet serves as a container for filter parameters. MakeParm takes
                    // it by ref and adds one filter per call.
                    dsCalendarMaster = new DataSet();
                    // The name must match exactly and the id must differ. This way a calendar that
                    // keeps its own name is not counted as a duplicate of itself.
                    CSQLManager.MakeParm(ref dsCalendarMaster, "CALENDAR_NAME", CEnumerator.DBManager.DataTypes.Text, oCalendarMaster.calendarMasterHeader.CALENDAR_NAME, CEnumerator.DBManager.DBOperators.Equal);
                    // By this point the id is not null, because reading CALENDAR_ID.Value above
                    // would have thrown otherwise, so its text is the plain number.
                    CSQLManager.MakeParm(ref dsCalendarMaster, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.Number, oCalendarMaster.calendarMasterHeader.CALENDAR_ID.ToString(), CEnumerator.DBManager.DBOperators.NotEqual);
                    // The count covers CALENDAR_MASTER rows that meet both filters. For example,
                    // saving id 3 with a name already held by id 7 counts one row and adds 368,
                    // while a name held only by id 3 counts zero.
                    if (oCDBManager.GetRowCount("CALENDAR_MASTER", "CALENDAR_NAME", dsCalendarMaster) > 0)
                    {
                        blnValidationStatus = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 368), String.Empty,
                          -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                    }
                }
                // WEEK_STARTS_ON is checked only when it is supplied. When present, it must be a
                // defined Weekdays value.
                if (oCalendarMaster.calendarMasterHeader.WEEK_STARTS_ON != null)
                {
                    // A value with no matching Weekdays member, or with an empty text form, adds
                    // 335. A supplied value that is a defined member passes.
                    if (oCalendarMaster.calendarMasterHeader.WEEK_STARTS_ON == null
                        || oCalendarMaster.calendarMasterHeader.WEEK_STARTS_ON.ToString().Length == 0
                        || (!(Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Calendar.Weekdays), oCalendarMaster.calendarMasterHeader.WEEK_STARTS_ON))))
                    {
                        blnValidationStatus = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 335), String.Empty,
                            -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                    }
                }
                // Message 336 is added only when HOURS_DAY is present and its text form is empty.
                // A missing value passes here, and the range of the value is tested later in the
                // hour-limit chain.
                if (oCalendarMaster.calendarMasterHeader.HOURS_DAY != null && (oCalendarMaster.calendarMasterHeader.HOURS_DAY == null || oCalendarMaster.calendarMasterHeader.HOURS_DAY.ToString().Length == 0))
                {
                    blnValidationStatus = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 336), String.Empty,
                     -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                }
                // The same presence-and-text rule applies to HOURS_WEEK, reported as 337.
                if (oCalendarMaster.calendarMasterHeader.HOURS_WEEK != null && (oCalendarMaster.calendarMasterHeader.HOURS_WEEK == null || oCalendarMaster.calendarMasterHeader.HOURS_WEEK.ToString().Length == 0))
                {
                    blnValidationStatus = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 337), String.Empty,
                     -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                }
                // The same rule applies to HOURS_MONTH, reported as 338.
                if (oCalendarMaster.calendarMasterHeader.HOURS_MONTH != null && (oCalendarMaster.calendarMasterHeader.HOURS_MONTH == null || oCalendarMaster.calendarMasterHeader.HOURS_MONTH.ToString().Length == 0))
                {
                    blnValidationStatus = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 338), String.Empty,
                     -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                }
                // WEEK_TYPE is optional, but when given it must be a defined WeekType member.
                // Otherwise message 299 is added.
                if (oCalendarMaster.calendarMasterHeader.WEEK_TYPE != null)
                {
                    // Reading Value cannot throw here, because the outer test has already excluded
                    // null.
                    if (!(Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Calendar.WeekType), oCalendarMaster.calendarMasterHeader.WEEK_TYPE.Value)))
                    {
                        blnValidationStatus = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 299), String.Empty,
                         -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                    }
                }

                // A null list skips all the week and session checks below, and no message reports
                // the missing week rows.
                if (oCalendarMaster.calendarMasterWeekDetails != null)
                {
                    // Exactly seven week rows are expected. A list of eight rows fails both this
                    // check and the one below, so it gets messages 339 and 300.
                    if (oCalendarMaster.calendarMasterWeekDetails.Count != 7)
                    {
                        blnValidationStatus = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 339), String.Empty,
                         -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                    }
                    // Validate week details should not exceed 7
                    if (oCalendarMaster.calendarMasterWeekDetails != null && oCalendarMaster.calendarMasterWeekDetails.Count > 7)
                    {
                        blnValidationStatus = false;
                        oWeekValidation = new List<string>();
                        oWeekValidation.Add("Week Details");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 300), String.Empty,
                          -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                    }

                    // Validate same week should not exists mutliple time
                    if (oCalendarMaster.calendarMasterWeekDetails != null)
                    {
                        // This groups the week rows by WEEK_ID and keeps only the ids that occur
                        // more than once. For example, two rows with WEEK_ID 2 give the text "Week
                        // (2)" in message 50.
                        var grp = (from i in oCalendarMaster.calendarMasterWeekDetails
                                   group i by new { i.WEEK_ID } into g where g.Count() > 1 select g.Key).ToList();
                        if (grp != null && grp.Count() > 0)
                        {
                            blnValidationStatus = false;
                            oWeekValidation = new List<string>();
                            // The ids are joined with commas in the order they first appear. For
                            // example, rows with WEEK_IDs 2, 5, 2 and 5 give "Week (2,5)" in a
                            // single message.
                            oWeekValidation.Add("Week (" + string.Join(",", (grp.Select(a => a.WEEK_ID)).ToArray()) + ")");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 50, oWeekValidation), String.Empty,
                              -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                        }
                    }

                }
                // Validate year from and year to
                if (!(oCalendarMaster.calendarMasterHeader.CALENDAR_YEAR_FROM != null && oCalendarMaster.calendarMasterHeader.CALENDAR_YEAR_TO != null))
                {
                    // Only presence is tested. One missing year, or both, gives the same single
                    // message 301.
                    blnValidationStatus = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 301), String.Empty,
                    -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                }

                if (oCalendarMaster.calendarMasterWeekDetails != null)
                {
                    // Every week row is checked for each of its five sessions. A session fails
                    // when only one end is set, or when from is not earlier than to. Null and
                    // DateTime.MinValue both count as blank. For example, 09:00 to 09:00 fails,
                    // and two blank ends pass.
                    for (int i = 0; i < oCalendarMaster.calendarMasterWeekDetails.Count; i++)
                    {
                        // Both Session date time should not be blank 
                        if (((oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_FROM == null
                            || oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_FROM == DateTime.MinValue)
                            && (oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_TO != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_TO != DateTime.MinValue))
                            || ((oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_TO == null
                            || oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_TO == DateTime.MinValue)
                            && (oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_FROM != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_FROM != DateTime.MinValue))
                            || (oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_FROM != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_TO != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_FROM != DateTime.MinValue
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_TO != DateTime.MinValue
                            && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_FROM) >= Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_TO)))
                        {
                            // The test above has three arms: a blank start with a set end, a blank
                            // end with a set start, or both set with the start not before the end.
                            // Convert.ToDateTime compares whole DateTime values, date part
                            // included, so a session whose end carries a later date than its start
                            // passes even when its clock time is earlier.
                            blnValidationStatus = false;
                            // A new list per message keeps this row's weekday name from being
                            // mixed with any earlier parameter.
                            oWeekValidation = new List<string>();
                            // WEEK_ID is cast to Weekdays only to name the day in the message. A
                            // null WEEK_ID throws, and the catch block reports it.
                            oWeekValidation.Add(((CEnumerator.Calendar.Weekdays)oCalendarMaster.calendarMasterWeekDetails[i].WEEK_ID.Value).ToString());
                            // Sessions 1 to 5 each have their own message number, 378 to 382, so
                            // the user can tell which session is wrong.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 378, oWeekValidation), String.Empty,
                              -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                        }

                        // Both Session date time should not be blank 
                        if (((oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM == null
                            || oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM == DateTime.MinValue)
                            && (oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO != DateTime.MinValue))
                            || ((oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO == null
                            || oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO == DateTime.MinValue)
                            && (oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM != DateTime.MinValue))
                            || (oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM != DateTime.MinValue
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO != DateTime.MinValue
                            && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM) >= Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO)))
                        {
                            // Session 2 is tested by the same three arms as session 1. Each
                            // session is judged on its own, so one row can add several of the five
                            // messages.
                            blnValidationStatus = false;
                            oWeekValidation = new List<string>();
                            oWeekValidation.Add(((CEnumerator.Calendar.Weekdays)oCalendarMaster.calendarMasterWeekDetails[i].WEEK_ID.Value).ToString());
                            // For example, a row with session 2 set to 14:00–13:00 and session 4
                            // given only a start adds 379 and 381, each naming that row's weekday.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 379, oWeekValidation), String.Empty,
                              -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                        }

                        // Both Session date time should not be blank 
                        if (((oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM == null
                            || oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM == DateTime.MinValue)
                            && (oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO != DateTime.MinValue))
                            || ((oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO == null
                            || oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO == DateTime.MinValue)
                            && (oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM != DateTime.MinValue))
                            || (oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM != DateTime.MinValue
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO != DateTime.MinValue
                            && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM) >= Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO)))
                        {
                            // Session 3 follows the same rule and is reported as 380.
                            blnValidationStatus = false;
                            oWeekValidation = new List<string>();
                            oWeekValidation.Add(((CEnumerator.Calendar.Weekdays)oCalendarMaster.calendarMasterWeekDetails[i].WEEK_ID.Value).ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 380, oWeekValidation), String.Empty,
                              -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                        }

                        // Both Session date time should not be blank 
                        if (((oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM == null
                            || oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM == DateTime.MinValue)
                            && (oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO != DateTime.MinValue))
                            || ((oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO == null
                            || oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO == DateTime.MinValue)
                            && (oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM != DateTime.MinValue))
                            || (oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM != DateTime.MinValue
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO != DateTime.MinValue
                            && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM) >= Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO)))
                        {
                            // Session 4 follows the same rule and is reported as 381.
                            blnValidationStatus = false;
                            oWeekValidation = new List<string>();
                            oWeekValidation.Add(((CEnumerator.Calendar.Weekdays)oCalendarMaster.calendarMasterWeekDetails[i].WEEK_ID.Value).ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 381, oWeekValidation), String.Empty,
                              -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                        }

                        // Both Session date time should not be blank 
                        if (((oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_FROM == null
                            || oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_FROM == DateTime.MinValue)
                            && (oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_TO != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_TO != DateTime.MinValue))
                            || ((oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_TO == null
                            || oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_TO == DateTime.MinValue)
                            && (oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_FROM != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_FROM != DateTime.MinValue))
                            || (oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_FROM != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_TO != null
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_FROM != DateTime.MinValue
                            && oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_TO != DateTime.MinValue
                            && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_FROM) >= Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_TO)))
                        {
                            // Session 5 is reported as 382. All five per-session checks run before
                            // any pair check for the same row.
                            blnValidationStatus = false;
                            oWeekValidation = new List<string>();
                            oWeekValidation.Add(((CEnumerator.Calendar.Weekdays)oCalendarMaster.calendarMasterWeekDetails[i].WEEK_ID.Value).ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 382, oWeekValidation), String.Empty,
                              -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                        }

                        // Validate session 1 to should not be less then Session 2 from
                        bool blnSessionStatus = true;
                        // The comparison is skipped when either value is blank, so a missing
                        // session never causes an overlap error.
                        if (oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM != null
                                && oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_TO != null
                                && oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM != DateTime.MinValue
                                && oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_TO != DateTime.MinValue
                                && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM) < Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_TO))
                        {
                            // First arm: session 2 starts strictly before session 1 ends. For
                            // example, 09:00–12:00 and 11:00–14:00 fail because 11:00 is before
                            // 12:00, while 09:00–12:00 and 12:00–15:00 pass, since a start equal
                            // to the previous end is allowed.
                            blnSessionStatus = false;
                        }
                        else if (oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_TO != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_TO != DateTime.MinValue
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO != DateTime.MinValue
                               && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_TO) == Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO))
                        {
                            // Second arm, tried only when the first did not match: equal end times
                            // fail the pair. For example, session 1 at 09:00–12:00 and session 2
                            // with a blank start and a 12:00 end skip the first arm, match here
                            // and add 383. The per-session test has already added 379 for that
                            // blank start.
                            blnSessionStatus = false;
                        }
                        else if (oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_FROM != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_FROM != DateTime.MinValue
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM != DateTime.MinValue
                               && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION1_FROM) == Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM))
                        {
                            // Third arm: equal start times fail the pair. When session 1's end is
                            // set after its start, the first arm already catches a shared start,
                            // so this arm matters when session 1 has no end, as with both sessions
                            // starting at 09:00 and session 1 left open.
                            blnSessionStatus = false;
                        }
                        // The else-if chain stops at the first arm that matches, so each pair adds
                        // at most one message per row, however many arms would hold.
                        if (!blnSessionStatus)
                        {
                            // The pair messages take no parameter, so unlike 378 to 382 they do
                            // not name the weekday. Seven rows failing the same pair add seven
                            // identical messages.
                            blnValidationStatus = false;
                            // Message 383 covers the pair of sessions 1 and 2. The next pairs use
                            // 384, 385 and 386 in turn.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 383), String.Empty,
                              -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                        }
                        // Validate session 1, 2 from and to

                        // Validate session 2 , 3  (From & To)
                        blnSessionStatus = true;
                        // Pair 2 and 3 uses the same three arms, shifted by one session. Only
                        // neighbouring sessions are compared: session 1 at 09:00–12:00, a blank
                        // session 2 and session 3 at 10:00–11:00 add no pair message, because both
                        // pairs that touch session 2 skip every arm.
                        if (oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM != DateTime.MinValue
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO != DateTime.MinValue
                               && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM) < Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO))
                        {
                            blnSessionStatus = false;
                        }
                        else if (oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO != DateTime.MinValue
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO != DateTime.MinValue
                               && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_TO) == Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO))
                        {
                            blnSessionStatus = false;
                        }
                        else if (oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM != DateTime.MinValue
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM != DateTime.MinValue
                               && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION2_FROM) == Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM))
                        {
                            blnSessionStatus = false;
                        }
                        if (!blnSessionStatus)
                        {
                            blnValidationStatus = false;
                            // Reported as 384 whichever of the three arms matched.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 384), String.Empty,
                              -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                        }
                        // Validate session 2,3  (From & To)

                        // Validate session 3 , 4  (From & To)
                        blnSessionStatus = true;
                        // Pair 3 and 4 is reported as 385. Its equal-start arm lists the operands
                        // the other way round, which makes no difference to an equality test.
                        if (oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM != DateTime.MinValue
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO != DateTime.MinValue
                               && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM) < Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO))
                        {
                            blnSessionStatus = false;
                        }
                        else if (oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO != DateTime.MinValue
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO != DateTime.MinValue
                               && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_TO) == Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO))
                        {
                            blnSessionStatus = false;
                        }
                        else if (oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM != DateTime.MinValue
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM != DateTime.MinValue
                               && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM) == Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION3_FROM))
                        {
                            blnSessionStatus = false;
                        }
                        if (!blnSessionStatus)
                        {
                            blnValidationStatus = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 385), String.Empty,
                              -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                        }
                        // Validate session 3 , 4  (From & To)

                        // Validate session 4 , 5  (From & To)
                        blnSessionStatus = true;
                        // Pair 4 and 5 is the last pair and is reported as 386. Session 5 has no
                        // later session to be compared with.
                        if (oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_FROM != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_FROM != DateTime.MinValue
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO != DateTime.MinValue
                               && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_FROM) < Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO))
                        {
                            blnSessionStatus = false;
                        }
                        else if (oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_TO != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO != DateTime.MinValue
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_TO != DateTime.MinValue
                               && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_TO) == Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_TO))
                        {
                            blnSessionStatus = false;
                        }
                        else if (oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_FROM != null
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM != DateTime.MinValue
                               && oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_FROM != DateTime.MinValue
                               && Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION4_FROM) == Convert.ToDateTime(oCalendarMaster.calendarMasterWeekDetails[i].SESSION5_FROM))
                        {
                            blnSessionStatus = false;
                        }
                        if (!blnSessionStatus)
                        {
                            blnValidationStatus = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 386), String.Empty,
                              -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                        }
                        // Validate session 4 , 5  (From & To)
                    }
                }

                // The hour limits use an else-if chain, so only the first failure is reported. Day
                // hours above 24 are checked first, then week hours below day hours, then month
                // hours below week hours. For example, day 8, week 40 and month 30 give message 70
                // only. Each comparison is skipped if either value is null.
                if (oCalendarMaster.calendarMasterHeader.HOURS_DAY != null && oCalendarMaster.calendarMasterHeader.HOURS_DAY > 24)
                {
                    // The bound is strict: 24 hours a day passes, while 25 adds 68 and stops the
                    // chain, so the week and month comparisons are not made on that call.
                    blnValidationStatus = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 68), String.Empty,
                        -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                }
                // Validate hours per week and hours per day
                else if (oCalendarMaster.calendarMasterHeader.HOURS_WEEK != null
                    && oCalendarMaster.calendarMasterHeader.HOURS_DAY != null
                    && oCalendarMaster.calendarMasterHeader.HOURS_WEEK < oCalendarMaster.calendarMasterHeader.HOURS_DAY)
                {
                    // Equal values pass: day 8 with week 8 is accepted, while day 8 with week 6
                    // adds 69. A null HOURS_DAY skips this arm and lets the month test run.
                    blnValidationStatus = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 69), String.Empty,
                        -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                }
                else if (oCalendarMaster.calendarMasterHeader.HOURS_MONTH != null
                    && oCalendarMaster.calendarMasterHeader.HOURS_WEEK != null
                    && oCalendarMaster.calendarMasterHeader.HOURS_MONTH < oCalendarMaster.calendarMasterHeader.HOURS_WEEK)
                {
                    // Month is compared only with week, never with day. For example, week 40 with
                    // month 40 passes, while month 39 adds 70.
                    blnValidationStatus = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 70), String.Empty,
                        -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                }
                // Validate hours per month and hours per week

                if (oCalendarMaster.calendarHolidayDetails != null && oCalendarMaster.calendarHolidayDetails.Count > 0)
                {
                    // Holidays are grouped by both date and OPERATION_ID. The same date under two
                    // different operation ids is not flagged as a duplicate here.
                    var grpHoliday = (from i in oCalendarMaster.calendarHolidayDetails
                                      group i by new { i.HOLIDAY_DATE, i.OPERATION_ID } into g
                                      where g.Count() > 1
                                      select g.Key).ToList();
                    // For example, two rows on the same day, both with OPERATION_ID 0, form one
                    // key and add one message 50, however many extra copies of that row there are.
                    if (grpHoliday != null && grpHoliday.Count() > 0)
                    {
                        blnValidationStatus = false;
                        // Each repeated date is written as a four-digit year, an abbreviated month
                        // name and a two-digit day joined by slashes, and the keys are joined with
                        // commas. A repeated key with no date makes HOLIDAY_DATE.Value throw,
                        // which ends in message 1.
                        oWeekValidation = new List<string>();
                        // The date is formatted with the en-US culture, so the month abbreviation
                        // in the message does not depend on the server's culture.
                        oWeekValidation.Add("Holiday date (" + string.Join(",",
                            grpHoliday.Select(a => (string.Join(
                                "", a.HOLIDAY_DATE.Value.ToString("yyyy/MMM/dd", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")).ToArray()))))
                            + ")");
                        // Message 50 is the same number used for repeated week ids, so only the
                        // parameter text tells the two cases apart.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 50, oWeekValidation), String.Empty,
                            -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                    }

                    // The list is rebuilt rather than reused, so the id text is its only entry
                    // when SQL 207 is built.
                    oMessageParams = new List<string>();
                    oMessageParams.Add(oCalendarMaster.calendarMasterHeader.CALENDAR_ID.ToString());
                    // The stored holidays for this calendar are loaded once, before the loop,
                    // instead of once for each row.
                    dsCalendarMaster = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MasterBizLogic, 207, oMessageParams), false);


                    // Each holiday row gets two checks within one iteration: required fields
                    // first, then a clash with the stored holidays. Rows whose OPERATION_ID is
                    // neither 0 nor 1 pass through this loop with no check at all.
                    for (int i = 0; i < oCalendarMaster.calendarHolidayDetails.Count; i++)
                    {
                        // Holiday should not exits current selected calendar
                        if (oCalendarMaster.calendarHolidayDetails[i].OPERATION_ID == 0)
                        {
                            // Validate Holiday Description
                            if (oCalendarMaster.calendarHolidayDetails[i].DESCRIPTION == null || oCalendarMaster.calendarHolidayDetails[i].DESCRIPTION.Length == 0
                                || oCalendarMaster.calendarHolidayDetails[i].HOLIDAY_DATE == null)
                            {
                                // For OPERATION_ID 0, both a description and a date are required,
                                // and a row missing either adds 71.
                                blnValidationStatus = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 71), String.Empty,
                                    -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                            }
                        }
                        else if (oCalendarMaster.calendarHolidayDetails[i].OPERATION_ID == 1)
                        {
                            if (oCalendarMaster.calendarHolidayDetails[i].HOLIDAY_DATE == null)
                            {
                                // For OPERATION_ID 1 only the date is required, so a row with a
                                // date and no description passes. Both kinds of row use the same
                                // message 71.
                                blnValidationStatus = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 71), String.Empty,
                                    -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                            }
                        }

                        // Validate Holiday Date In Main Table
                        if (oCalendarMaster.calendarHolidayDetails[i].OPERATION_ID == 0)
                        {
                            // When the calendar has no stored holidays, there is nothing to clash
                            // with, so the lookup is skipped.
                            if (oCalendarMaster.calendarHolidayDetails[i].HOLIDAY_DATE != null
                                && dsCalendarMaster != null && dsCalendarMaster.Tables.Count > 0 && dsCalendarMaster.Tables[0].Rows.Count > 0)
                            {
                                // DataTable.Select takes a filter expression. The date goes into
                                // it as its default string form inside quotes, and any matching
                                // stored row counts as a clash, so a row whose date matches a
                                // stored holiday adds message 50.
                                if (dsCalendarMaster.Tables[0].Select("HOLIDAY_DATE = '" + oCalendarMaster.calendarHolidayDetails[i].HOLIDAY_DATE + "'").Count() > 0)
                                {
                                    blnValidationStatus = false;
                                    oWeekValidation = new List<string>();
                                    // Here the date text comes from the default conversion of the
                                    // single value, so its format follows the current culture
                                    // rather than the fixed en-US pattern used for the duplicate
                                    // list.
                                    oWeekValidation.Add("holiday date (" + string.Join(",", oCalendarMaster.calendarHolidayDetails[i].HOLIDAY_DATE) + ")");
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 50, oWeekValidation), String.Empty,
                                        -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
                                }
                            }
                        }

                    }
                }


                // Success is returned only if no check cleared the flag. The early returns above
                // never reach this point.
                if (blnValidationStatus)
                {
                    iReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception e)
            {
                // Any exception is turned into message 1, which carries the exception text. The
                // return code stays Fail.
                oMessageParams = new List<string>();
                // Only the exception's message text is passed on; the stack trace is not kept in
                // the baton's messages.
                oMessageParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterBizLogic, 1, oMessageParams), String.Empty,
                    -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                // The exit diagnosis sits in finally, so it also runs after the early returns and
                // after an exception.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);
                // The references are dropped only after the exit diagnosis call, which still needs
                // oCDiagnostics. Setting it to null first would make that call throw inside
                // finally.
                oCDiagnostics = null;
                oCDBManager = null;
                oCTools = null;
                oMessageParams = null;
                oWeekValidation = null;
                oValidationMessages = null;
                ds = null;
                dsCalendarMaster = null;
            }
            // Reached after the try block finishes or after the catch block. In the catch case
            // Success was never set, so Fail is returned.
            return iReturnCode;
        }
        #endregion
    }
}
