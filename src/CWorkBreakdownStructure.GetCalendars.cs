/*
 * Builds working-calendar objects from data fetched through CUtility, and works out when a working
 * day ends. GetCalendars turns a week table (one row per calendar and weekday, with up to five
 * session column pairs) and a holiday table into a list of CalendarWeekDetails. Whenever the week
 * table is present, that list starts with a built-in calendar of id 0. CalculateDayFinish takes
 * one day's sessions and places the end of the last session on a concrete date.
 * GetAllNonWorkingDays maps a separate non-working-day table into CalendarHolidayDict. Each public
 * method switches diagnostics on at entry and off in a finally block, and none catches exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Database.Outputs;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Public Methods
        /// <summary>
        /// Returns currentDate, or the day after it, at the time of day of the latest session end.
        /// The session dates only tell whether the sessions cross midnight. Example: a session from
        /// 22:00 on the 5th to 02:00 on the 6th gives currentDate+1 at 02:00. Sessions 08:00–12:00
        /// and 13:00–17:00 on one date give currentDate at 17:00.
        /// </summary>
        public DateTime CalculateDayFinish(DateTime currentDate, List<CalendarDaySession> daySessions)
        {
            // Diagnostics are built on the shared moBaton field, which the other methods also pass
            // to CUtility.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            DateTime dayFinish = DateTime.MinValue;
            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON);

                // Enumerable.Max and Min throw InvalidOperationException on an empty sequence, so
                // callers must pass at least one session. A null list throws
                // ArgumentNullException.
                DateTime maxSession = daySessions.Select(x => x.To).Max();                
                DateTime minSession = daySessions.Select(x => x.From).Min();

                // Only the Day component is compared, so a span from the 31st to the 1st also
                // counts as crossing midnight.
                if (minSession.Day != maxSession.Day)
                {
                    // The date comes from currentDate plus one day, and only hours, minutes and
                    // seconds come from maxSession, so milliseconds are dropped.
                    dayFinish = new DateTime(currentDate.AddDays(1).Year, currentDate.AddDays(1).Month, currentDate.AddDays(1).Day, maxSession.Hour, maxSession.Minute, maxSession.Second);
                }
                else
                {
                    dayFinish = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, maxSession.Hour, maxSession.Minute, maxSession.Second);
                }
            }
            finally
            {
                // Runs on success and on any exception, so diagnostics are switched off before an
                // error leaves the method.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OFF);
                moDiag = null;
            }
            return dayFinish;
        }
        /// <summary>
        /// Fetches both calendar tables in one call. It then builds one CalendarWeekDetails per
        /// distinct CALENDAR_ID/HOURS_DAY pair, placed after the built-in id 0 calendar.
        /// </summary>
        public ProjectCalendars GetCalendars()
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            ProjectCalendars returnValue = new ProjectCalendars();
            DataSet moDataSet = new DataSet();
            DataSet moDataSet2 = new DataSet();
            // Captured once so every synthetic session built below shares the same date, even if
            // the method runs across midnight. Sessions carry meaning through their time of day,
            // and CalculateDayFinish compares only the day component.
            DateTime prevNow = DateTime.Now;
            CUtility lcUtility = new CUtility(ref moBaton);

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON);

                // Both datasets are filled by reference. The first supplies the weekly session
                // rows and the second the holiday rows read further down.
                lcUtility.GetCalendars(ref moDataSet, ref moDataSet2);

                if (moDataSet != null && moDataSet.Tables != null && moDataSet.Tables[0] != null && moDataSet.Tables[0].Rows != null)
                {
                    returnValue.ProjectCalendarList = new List<CalendarWeekDetails>();

                    // CALENDAR_ID
                    DataView calendarIdView = new DataView(moDataSet.Tables[0]);
                    // ToTable with distinct=true keeps one row per unique CALENDAR_ID and
                    // HOURS_DAY combination. A calendar whose rows disagree on HOURS_DAY therefore
                    // produces one entry per value.
                    DataTable calendarTable = calendarIdView.ToTable(true, "CALENDAR_ID", "HOURS_DAY");
                    
                    // SECTION TO CREATE DEFAULT CALENDAR WITH 0 ID
                    CalendarWeekDetails calendarDetails = new CalendarWeekDetails();
                    // The id 0 calendar covers all seven days with two sessions each, 08:00–12:00
                    // and 13:00–17:00, on today's date. It is added even when no calendar rows
                    // follow.
                    calendarDetails.WorkingDays.Add(new CalendarWorkingDay { Day = DayOfWeek.Sunday, Session = new CalendarDaySession { From = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,8,0,0), To = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,12,0,0)} });
                    calendarDetails.WorkingDays.Add(new CalendarWorkingDay { Day = DayOfWeek.Sunday, Session = new CalendarDaySession { From = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,13,0,0), To = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,17,0,0)} });
                    calendarDetails.WorkingDays.Add(new CalendarWorkingDay { Day = DayOfWeek.Monday, Session = new CalendarDaySession { From = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,8,0,0), To = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,12,0,0)} });
                    calendarDetails.WorkingDays.Add(new CalendarWorkingDay { Day = DayOfWeek.Monday, Session = new CalendarDaySession { From = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,13,0,0), To = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,17,0,0)} });
                    calendarDetails.WorkingDays.Add(new CalendarWorkingDay { Day = DayOfWeek.Tuesday, Session = new CalendarDaySession { From = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,8,0,0), To = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,12,0,0)} });
                    calendarDetails.WorkingDays.Add(new CalendarWorkingDay { Day = DayOfWeek.Tuesday, Session = new CalendarDaySession { From = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,13,0,0), To = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,17,0,0)} });
                    calendarDetails.WorkingDays.Add(new CalendarWorkingDay { Day = DayOfWeek.Wednesday, Session = new CalendarDaySession { From = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,8,0,0), To = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,12,0,0)} });
                    calendarDetails.WorkingDays.Add(new CalendarWorkingDay { Day = DayOfWeek.Wednesday, Session = new CalendarDaySession { From = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,13,0,0), To = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,17,0,0)} });
                    calendarDetails.WorkingDays.Add(new CalendarWorkingDay { Day = DayOfWeek.Thursday, Session = new CalendarDaySession { From = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,8,0,0), To = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,12,0,0)} });
                    calendarDetails.WorkingDays.Add(new CalendarWorkingDay { Day = DayOfWeek.Thursday, Session = new CalendarDaySession { From = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,13,0,0), To = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,17,0,0)} });
                    calendarDetails.WorkingDays.Add(new CalendarWorkingDay { Day = DayOfWeek.Friday, Session = new CalendarDaySession { From = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,8,0,0), To = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,12,0,0)} });
                    calendarDetails.WorkingDays.Add(new CalendarWorkingDay { Day = DayOfWeek.Friday, Session = new CalendarDaySession { From = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,13,0,0), To = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,17,0,0)} });
                    calendarDetails.WorkingDays.Add(new CalendarWorkingDay { Day = DayOfWeek.Saturday, Session = new CalendarDaySession { From = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,8,0,0), To = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,12,0,0)} });
                    calendarDetails.WorkingDays.Add(new CalendarWorkingDay { Day = DayOfWeek.Saturday, Session = new CalendarDaySession { From = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,13,0,0), To = new DateTime(prevNow.Year,prevNow.Month,prevNow.Day,17,0,0)} });
                    calendarDetails.CalendarId = 0;
                    // Calendars built from rows get an empty list, but this one leaves Holidays
                    // null, so readers of ProjectCalendarList must handle both.
                    calendarDetails.Holidays = null;
                    // Eight matches the two four-hour sessions above.
                    calendarDetails.HoursPerDay = 8;
                    returnValue.ProjectCalendarList.Add(calendarDetails);
                    // END OF SECTION

                    
                    foreach (DataRow dr in calendarTable.Rows)
                    {
                        int calendarId = 0;
                        // If HOURS_DAY fails to parse, TryParse sets the out value to 0, so the 8
                        // is set again after a failed parse.
                        decimal hoursPerDay = 8; 
                        
                        // A CALENDAR_ID that does not parse leaves calendarId at 0. Its week and
                        // holiday rows are then looked up with id 0, and the entry carries the
                        // same id as the built-in calendar.
                        int.TryParse(dr["CALENDAR_ID"].ToString(), out calendarId);
                        // A fresh object for each row, so the id 0 instance already in the list is
                        // not changed.
                        calendarDetails = new CalendarWeekDetails();
                        calendarDetails.WorkingDays = new List<CalendarWorkingDay>();
                        calendarDetails.Holidays = new List<DateTime>();

                        calendarDetails.CalendarId = calendarId;
                        if (!decimal.TryParse(dr["HOURS_DAY"].ToString(), out hoursPerDay))
                        {
                            hoursPerDay = 8;
                        }
                        calendarDetails.HoursPerDay = hoursPerDay;

                        // If the holiday dataset fails these checks, the calendar keeps an empty
                        // Holidays list.
                        if (moDataSet2 != null && moDataSet2.Tables != null && moDataSet2.Tables[0] != null && moDataSet2.Tables[0].Rows != null)
                        {
                            // Get Holidays here
                            DataRow[] holidayRows = moDataSet2.Tables[0].Select("CALENDER_ID = '" + calendarId.ToString() + "'");
                            if (holidayRows != null && holidayRows.Length > 0)
                            {
                                DateTime holidayDate = DateTime.MinValue;

                                // Rows come from a filter on the holiday table's own column name
                                // CALENDER_ID. Select returns an empty array when nothing matches,
                                // so this loop then does nothing.
                                for (int i = 0; i < holidayRows.Length; i++)
                                {
                                    // Reset on each pass because the result is compared against
                                    // MinValue. A date that fails to parse comes back as MinValue
                                    // and is skipped rather than added.
                                    holidayDate = DateTime.MinValue;
                                    DateTime.TryParse(holidayRows[i]["DATE"].ToString(), out holidayDate);
                                    if (holidayDate != DateTime.MinValue)
                                    {
                                        calendarDetails.Holidays.Add(holidayDate);
                                    }
                                }
                            }
                        }

                        // Reads moDataSet again rather than the distinct calendarTable, so every
                        // weekday row of this calendar is returned.
                        DataRow[] weekRows = moDataSet.Tables[0].Select("CALENDAR_ID = '" + calendarId.ToString() + "'");

                        foreach (DataRow cr in weekRows)
                        {
                            int weekId = 0;

                            int.TryParse(cr["WEEK_ID"].ToString(), out weekId);
                            // WEEK_ID is one-based, with 1 for Sunday. WEEK_ID 1 gives
                            // DayOfWeek.Sunday (0), 2 gives Monday, and 7 gives Saturday.
                            DayOfWeek day = (DayOfWeek)weekId - 1;
                            
                            // Reads up to five column pairs, SESSION1_FROM/SESSION1_TO through
                            // SESSION5_FROM/SESSION5_TO, in order.
                            for (int i = 1; i < 6; i++)
                            {
                                DateTime from = DateTime.MinValue;
                                DateTime to = DateTime.MinValue;

                                DateTime.TryParse(cr["SESSION" + i.ToString() + "_FROM"].ToString(), out from);
                                DateTime.TryParse(cr["SESSION" + i.ToString() + "_TO"].ToString(), out to);

                                // An empty or unparsable bound ends the scan for this row, and
                                // later pairs are not read even if filled. Sessions must therefore
                                // be stored contiguously from SESSION1.
                                if (from == DateTime.MinValue || to == DateTime.MinValue)
                                {
                                    // A weekday row with no valid first session becomes one
                                    // midnight-to-midnight session, a full 24-hour day. Traced
                                    // through CalculateDayFinish: From is today 00:00 and To is
                                    // tomorrow 00:00, their days differ, so the finish is 00:00 on
                                    // the day after currentDate.
                                    if (i == 1)
                                    {
                                        calendarDetails.WorkingDays.Add(new CalendarWorkingDay
                                        {
                                            Day = day,
                                            Session = new CalendarDaySession
                                            {
                                                From = new DateTime(prevNow.Year, prevNow.Month, prevNow.Day, 0, 0, 0),
                                                To = new DateTime(prevNow.AddDays(1).Year, prevNow.AddDays(1).Month, prevNow.AddDays(1).Day, 0, 0, 0)
                                            }
                                        });
                                    }
                                    break;
                                }

                                // Each valid pair is a separate entry with the same Day, so a
                                // weekday with three sessions adds three CalendarWorkingDay items.
                                calendarDetails.WorkingDays.Add(new CalendarWorkingDay
                                {
                                    Day = day,
                                    Session = new CalendarDaySession
                                    {
                                        From = from,
                                        To = to
                                    }
                                });
                            }
                        }

                        // Each week row adds at least one entry, so this branch is reached only
                        // when no week row matched the calendar. Every day of the week then gets
                        // one full 24-hour session, the same shape as a row without a first
                        // session.
                        if(calendarDetails.WorkingDays.Count == 0)
                        {
                            calendarDetails.WorkingDays.Add(new CalendarWorkingDay
                            {
                                Day = DayOfWeek.Sunday,
                                Session = new CalendarDaySession
                                {
                                    From = new DateTime(prevNow.Year, prevNow.Month, prevNow.Day, 0, 0, 0),
                                    To = new DateTime(prevNow.AddDays(1).Year, prevNow.AddDays(1).Month, prevNow.AddDays(1).Day, 0, 0, 0)
                                }
                            });

                            calendarDetails.WorkingDays.Add(new CalendarWorkingDay
                            {
                                Day = DayOfWeek.Monday,
                                Session = new CalendarDaySession
                                {
                                    From = new DateTime(prevNow.Year, prevNow.Month, prevNow.Day, 0, 0, 0),
                                    To = new DateTime(prevNow.AddDays(1).Year, prevNow.AddDays(1).Month, prevNow.AddDays(1).Day, 0, 0, 0)
                                }
                            });

                            calendarDetails.WorkingDays.Add(new CalendarWorkingDay
                            {
                                Day = DayOfWeek.Tuesday,
                                Session = new CalendarDaySession
                                {
                                    From = new DateTime(prevNow.Year, prevNow.Month, prevNow.Day, 0, 0, 0),
                                    To = new DateTime(prevNow.AddDays(1).Year, prevNow.AddDays(1).Month, prevNow.AddDays(1).Day, 0, 0, 0)
                                }
                            });

                            calendarDetails.WorkingDays.Add(new CalendarWorkingDay
                            {
                                Day = DayOfWeek.Wednesday,
                                Session = new CalendarDaySession
                                {
                                    From = new DateTime(prevNow.Year, prevNow.Month, prevNow.Day, 0, 0, 0),
                                    To = new DateTime(prevNow.AddDays(1).Year, prevNow.AddDays(1).Month, prevNow.AddDays(1).Day, 0, 0, 0)
                                }
                            });

                            calendarDetails.WorkingDays.Add(new CalendarWorkingDay
                            {
                                Day = DayOfWeek.Thursday,
                                Session = new CalendarDaySession
                                {
                                    From = new DateTime(prevNow.Year, prevNow.Month, prevNow.Day, 0, 0, 0),
                                    To = new DateTime(prevNow.AddDays(1).Year, prevNow.AddDays(1).Month, prevNow.AddDays(1).Day, 0, 0, 0)
                                }
                            });

                            calendarDetails.WorkingDays.Add(new CalendarWorkingDay
                            {
                                Day = DayOfWeek.Friday,
                                Session = new CalendarDaySession
                                {
                                    From = new DateTime(prevNow.Year, prevNow.Month, prevNow.Day, 0, 0, 0),
                                    To = new DateTime(prevNow.AddDays(1).Year, prevNow.AddDays(1).Month, prevNow.AddDays(1).Day, 0, 0, 0)
                                }
                            });
                            calendarDetails.WorkingDays.Add(new CalendarWorkingDay
                            {
                                Day = DayOfWeek.Saturday,
                                Session = new CalendarDaySession
                                {
                                    From = new DateTime(prevNow.Year, prevNow.Month, prevNow.Day, 0, 0, 0),
                                    To = new DateTime(prevNow.AddDays(1).Year, prevNow.AddDays(1).Month, prevNow.AddDays(1).Day, 0, 0, 0)
                                }
                            });
                        }
                        // Entries follow the id 0 calendar in the order of calendarTable's rows.
                        returnValue.ProjectCalendarList.Add(calendarDetails);
                    }
                }


            }
            finally
            {
                // Runs on success and on any exception, as in CalculateDayFinish.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OFF);
                moDiag = null;
            }
            // When the first dataset check fails, the caller gets a ProjectCalendars whose list
            // was never assigned here.
            return returnValue;
        }

        /// <summary>
        /// Fetches the non-working-day table and converts its first table in one step, with no
        /// per-row parsing. If the dataset fails the checks, HolidayDict keeps whatever value the
        /// new CalendarHolidayDetails starts with.
        /// </summary>
        public CalendarHolidayDetails GetAllNonWorkingDays()
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CalendarHolidayDetails returnValue = new CalendarHolidayDetails();
            DataSet moDataSet = new DataSet();
            CUtility lcUtility = new CUtility(ref moBaton);

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON);

                lcUtility.GetAllNonWorkingDays(ref moDataSet);

                if (moDataSet != null && moDataSet.Tables != null && moDataSet.Tables[0] != null && moDataSet.Tables[0].Rows != null)
                {
                    // DataSetMapper performs the conversion from rows to CalendarHolidayDict
                    // items, so column-to-property matching is decided there.
                    returnValue.HolidayDict = new DataSetMapper().GetObjectFromTable<CalendarHolidayDict>(moDataSet.Tables[0]);
                }


            }
            finally
            {
                // Runs on success and on any exception, so diagnostics close before an error from
                // GetAllNonWorkingDays or the mapping reaches the caller.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OFF);
                moDiag = null;
            }
            return returnValue;
        }
        #endregion
    }
}
