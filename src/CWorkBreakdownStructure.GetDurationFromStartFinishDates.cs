/*
 * Converts the span between a start and a finish date-time into working days, using a weekly
 * calendar of sessions and a holiday list. It first places every session of calendarWeekDetails on
 * the start date. It then moves the start forward past non-working weekdays and holidays, steps
 * the finish back in the same way, and shifts the sessions by the number of days the start moved.
 * Working minutes are then added up: the rest of the start day session by session, whole days
 * checked with CalculateDayFinish, and a partial last day checked with CalculateSessionFinish and
 * CalculateSessionStart. The minute total is divided by HoursPerDay times 60, and the caller's
 * sessions are left changed in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns 0 when either date is DateTime.MinValue, when start and finish are equal after
        /// adjustment, or when HoursPerDay truncates below 1. Otherwise it returns the working
        /// minutes divided by whole HoursPerDay times 60.
        /// </summary>
        public decimal GetDurationFromStartFinishDates(CalendarWeekDetails calendarWeekDetails, DateTime dtStart, DateTime dtFinish)
        {
            var objDebug = new CDiagnostics(ref moBaton);
            // Stays 0 on every path that skips the count or the division.
            decimal decretVal = 0;
            // Working minutes from the first-day, whole-day and last-day passes all add up here;
            // it stays a double until the final decimal conversion.
            var dayTotalMinutes = 0D;
            try
            {
                // Pairs with the Report call in the finally block, which runs on every exit,
                // including the early zero return and any exception.
                objDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Inspection);

                #region update working days with start day

                // Sessions are reference objects, since their properties are assigned through the
                // foreach variable. This loop therefore changes the caller's calendar: each
                // session keeps its time of day but moves onto dtStart's date.
                foreach (var workingDay in calendarWeekDetails.WorkingDays.Select(y => y.Session))
                {
                    // A session whose From and To fall on different days crosses midnight, so its
                    // To goes onto the day after dtStart; for example, 22:00 to 06:00 becomes
                    // start date 22:00 to next date 06:00. To is set before From because this test
                    // reads the original From day.
                    if (workingDay.From.Day != workingDay.To.Day)
                    {
                        workingDay.To = new DateTime(dtStart.AddDays(1).Year, dtStart.AddDays(1).Month, dtStart.AddDays(1).Day,
                        workingDay.To.Hour, workingDay.To.Minute, workingDay.To.Second);
                    }
                    else
                    {
                        workingDay.To = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day,
                            workingDay.To.Hour, workingDay.To.Minute, workingDay.To.Second);
                    }

                    // From is always rebased onto dtStart's own date, whichever branch set To.
                    workingDay.From = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day,
                        workingDay.From.Hour, workingDay.From.Minute, workingDay.From.Second);
                }

                #endregion update working days with start day

                #region List of Working Days having minutes

                // Holds the distinct weekdays in the order they first appear in WorkingDays. Later
                // code treats the element after an index, modulo the count, as the next working
                // day, so that meaning depends on entries being listed in weekday order. Every
                // weekday in this list has at least one entry, so Min and [0] on queries keyed by
                // an element of it always have a value.
                var WorkingDays = calendarWeekDetails.WorkingDays.Select(x => x.Day).Distinct().ToList();

                #endregion List of Working Days having minutes

                #region intitial check for day count

                var startWeekDay = dtStart.DayOfWeek;
                var dtStartDayCount = 0;
                // Moves the start forward while its weekday has no sessions; the calendar must
                // hold at least one working day for this loop to end. Take a Saturday start with
                // Sunday off and Monday on. The first pass moves dtStart to Sunday, re-reads
                // Sunday as the weekday and loops again. The second pass lands on Monday, leaving
                // dtStartDayCount at 2.
                while (calendarWeekDetails.WorkingDays.Where(x => x.Day == startWeekDay).Count() == 0)
                {
                    // Adding 1 and taking modulo 7 wraps Saturday (6) back to Sunday (0).
                    startWeekDay = (DayOfWeek)((int)(startWeekDay + 1) % 7);
                    if (calendarWeekDetails.WorkingDays.Where(x => x.Day == startWeekDay).Count() > 0)
                    {
                        // Only the time part of the earliest session start is used; the date comes
                        // from the day after dtStart.
                        var minTime =
                          calendarWeekDetails.WorkingDays.Where(x => x.Day == startWeekDay).Select(y => y.Session).Select(z => z.From).Min();
                        dtStart = new DateTime(dtStart.AddDays(1).Year, dtStart.AddDays(1).Month, dtStart.AddDays(1).Day, minTime.Hour, minTime.Minute, minTime.Second);
                        startWeekDay = dtStart.DayOfWeek;
                        // Counts how many days the start moved; all sessions are shifted by this
                        // count after the finish has been adjusted.
                        dtStartDayCount++;
                    }
                }

                // Holidays match on year, month and day only, so their time of day is ignored.
                // Each pass steps startWeekDay, and when that weekday has sessions it moves
                // dtStart one day later to that weekday's earliest session start.
                if (calendarWeekDetails.Holidays != null && calendarWeekDetails.Holidays.Count > 0)
                {
                    while ((calendarWeekDetails.Holidays.Where(x => x.Year == dtStart.Year && x.Month == dtStart.Month && x.Day == dtStart.Day).Distinct().Count()) > 0)
                    {
                        startWeekDay = (DayOfWeek)((int)(startWeekDay + 1) % 7);
                        if (calendarWeekDetails.WorkingDays.Where(x => x.Day == startWeekDay).Count() > 0)
                        {
                            var minTime =
                              calendarWeekDetails.WorkingDays.Where(x => x.Day == startWeekDay).Select(y => y.Session).Select(z => z.From).Min();
                            dtStart = new DateTime(dtStart.AddDays(1).Year, dtStart.AddDays(1).Month, dtStart.AddDays(1).Day, minTime.Hour, minTime.Minute, minTime.Second);
                            startWeekDay = dtStart.DayOfWeek;
                            dtStartDayCount++;
                        }
                    }
                }

                #endregion intitial check for day count

                #region intitial check for day count - finish date

                // The backward walk is seeded from the adjusted start's weekday and runs only
                // while that weekday has no sessions.
                var finishWeekDay = dtStart.DayOfWeek;
                var dtFinishDayCount = 0;
                var finishSessionStart = DateTime.MinValue;
                while (calendarWeekDetails.WorkingDays.Where(x => x.Day == finishWeekDay).Count() == 0)
                {
                    // Sunday is special-cased to Saturday because (0 - 1) % 7 is -1 in C#; for the
                    // other days the result is already non-negative.
                    finishWeekDay = finishWeekDay == DayOfWeek.Sunday ? DayOfWeek.Saturday : (DayOfWeek)Math.Abs((int)(finishWeekDay - 1) % 7);
                    if (calendarWeekDetails.WorkingDays.Where(x => x.Day == finishWeekDay).Count() > 0)
                    {
                        var minTime =
                          calendarWeekDetails.WorkingDays.Where(x => x.Day == finishWeekDay).Select(y => y.Session).Select(z => z.From).Min();
                        // maxTimeFrom and maxTimeTo both take the latest session To of that
                        // weekday. Comparing the earliest From against it detects a session that
                        // crosses midnight after rebasing.
                        var maxTimeFrom =
                          calendarWeekDetails.WorkingDays.Where(x => x.Day == finishWeekDay).Select(y => y.Session).Select(z => z.To).Max();
                        var maxTimeTo =
                          calendarWeekDetails.WorkingDays.Where(x => x.Day == finishWeekDay).Select(y => y.Session).Select(z => z.To).Max();
                        // For a day with a midnight-crossing session, the first step keeps
                        // dtFinish's date and later steps move it back one day. A day without such
                        // a session always moves dtFinish back one day. In every case the time
                        // becomes that weekday's latest session end.
                        if (minTime.Day != maxTimeFrom.Day)
                        {
                            if (dtFinishDayCount > 0)
                            {
                                dtFinish = new DateTime(dtFinish.AddDays(-1).Year, dtFinish.AddDays(-1).Month, dtFinish.AddDays(-1).Day,
                                    maxTimeTo.Hour, maxTimeTo.Minute, maxTimeTo.Second);
                            }
                            else
                            {
                                dtFinish = new DateTime(dtFinish.Year, dtFinish.Month, dtFinish.Day,
                                    maxTimeTo.Hour, maxTimeTo.Minute, maxTimeTo.Second);
                            }
                        }
                        else
                        {
                            dtFinish = new DateTime(dtFinish.AddDays(-1).Year, dtFinish.AddDays(-1).Month, dtFinish.AddDays(-1).Day,
                                maxTimeTo.Hour, maxTimeTo.Minute, maxTimeTo.Second);
                        }

                        // finishWeekDay is re-read from the new date, so the loop ends once the
                        // finish sits on a weekday that has sessions.
                        dtFinishDayCount++;
                        finishWeekDay = dtFinish.DayOfWeek;
                    }
                }

                // This is the date used for the finish holiday test; it starts equal to dtFinish.
                finishSessionStart = dtFinish;

                if (calendarWeekDetails.Holidays != null && calendarWeekDetails.Holidays.Count > 0)
                {
                    // While that date is a holiday, the finish moves back one day to the latest
                    // session end of the previous weekday, and dtFinishDayCount grows each pass.
                    while ((calendarWeekDetails.Holidays.Where(x => x.Year == finishSessionStart.Year && x.Month == finishSessionStart.Month && x.Day == finishSessionStart.Day).Distinct().Count()) > 0)
                    {
                        var minTime =
                            calendarWeekDetails.WorkingDays.Where(x => x.Day == finishWeekDay).Select(y => y.Session).Select(z => z.From).Min();
                        var maxTime1 =
                          calendarWeekDetails.WorkingDays.Where(x => x.Day == finishWeekDay).Select(y => y.Session).Select(z => z.To).Max();

                        finishWeekDay = (DayOfWeek)Math.Abs((int)(finishWeekDay - 1) % 7);

                        var maxTime2 =
                          calendarWeekDetails.WorkingDays.Where(x => x.Day == finishWeekDay).Select(y => y.Session).Select(z => z.To).Max();

                        // When the weekday being left has a midnight-crossing session,
                        // finishSessionStart is set one day before the new dtFinish, and the next
                        // holiday test reads that earlier date. Otherwise finishSessionStart and
                        // dtFinish stay equal.
                        if (minTime.Day != maxTime1.Day)
                        {
                            if (dtFinishDayCount > 0)
                            {
                                dtFinish = new DateTime(dtFinish.AddDays(-1).Year, dtFinish.AddDays(-1).Month, dtFinish.AddDays(-1).Day,
                                    maxTime2.Hour, maxTime2.Minute, maxTime2.Second);

                                finishSessionStart = new DateTime(dtFinish.AddDays(-1).Year, dtFinish.AddDays(-1).Month, dtFinish.AddDays(-1).Day,
                                    maxTime2.Hour, maxTime2.Minute, maxTime2.Second);
                            }
                            else
                            {
                                dtFinish = new DateTime(dtFinish.Year, dtFinish.Month, dtFinish.Day,
                                    maxTime2.Hour, maxTime2.Minute, maxTime2.Second);

                                finishSessionStart = new DateTime(dtFinish.AddDays(-1).Year, dtFinish.AddDays(-1).Month, dtFinish.AddDays(-1).Day,
                                    maxTime2.Hour, maxTime2.Minute, maxTime2.Second);
                            }
                        }
                        else
                        {
                            dtFinish = new DateTime(dtFinish.AddDays(-1).Year, dtFinish.AddDays(-1).Month, dtFinish.AddDays(-1).Day,
                                maxTime2.Hour, maxTime2.Minute, maxTime2.Second);

                            finishSessionStart = dtFinish;
                        }

                        dtFinishDayCount++;
                    }
                }

                #endregion intitial check for day count - finish date

                // Every session moves forward by the days the start moved, so session dates line
                // up with the adjusted dtStart before any minutes are counted. For example, a
                // start moved from Saturday to Monday shifts every session by two days.
                foreach (var workingDay in calendarWeekDetails.WorkingDays.Select(y => y.Session))
                {
                    workingDay.From = workingDay.From.AddDays(dtStartDayCount);
                    workingDay.To = workingDay.To.AddDays(dtStartDayCount);
                }

                // A DateTime.MinValue start or finish skips the whole count, leaving the result at
                // zero.
                if (dtStart != DateTime.MinValue && dtFinish != DateTime.MinValue)
                {
                    var ts = dtFinish - dtStart;
                    // Equal start and finish return zero at once; the finally block still writes
                    // the diagnostics report.
                    if (ts.TotalMinutes == 0)
                    {
                        return decimal.Zero;
                    }

                    var lstNextPrevDaySession = new List<CalendarDaySession>();

                    // Gives the position of the start weekday in WorkingDays; the entry after it,
                    // wrapping to 0, is treated as the next working day.
                    var startDayIndex = WorkingDays.IndexOf(startWeekDay);

                    var result1 = DateTime.MinValue;
                    var result2 = DateTime.MinValue;

                    var weekTotalMinutes = calendarWeekDetails.WorkingDays.Select(y => y.TotalMinutes).Sum();
                    var lstTodaySessions = calendarWeekDetails.WorkingDays.Where(x =>
                            x.Day == startWeekDay).Select(y => y.TotalMinutes).Sum();

                    // The next working day's sessions, sorted by start, supply the time of day
                    // dtStart jumps to when it moves past the start day.
                    var lstTomorrowSessions = calendarWeekDetails.WorkingDays.Where(x =>
                        x.Day == WorkingDays[(startDayIndex + 1) % WorkingDays.Count()]).Select(y => y.Session).OrderBy(y => y.From).ToList();

                    // Three cases choose the sessions for the first-day pass. First, a
                    // start-weekday session that contains dtStart (From at or before, To after):
                    // that session and the later-ending ones are used. Second, start-weekday
                    // sessions that begin at or after dtStart. Third, the next working day's
                    // sessions, in which case startWeekDay and startDayIndex move to that day.
                    if (calendarWeekDetails.WorkingDays.Where(x =>
                        x.Day == startWeekDay).Select(y => y.Session).Where(p => p.From <= dtStart && p.To > dtStart).Count() > 0)
                    {
                        result1 = calendarWeekDetails.WorkingDays.Where(x =>
                            x.Day == startWeekDay).Select(y => y.Session).Where(p => p.From <= dtStart && p.To > dtStart).Select(z => z.From).Min();

                        result2 = calendarWeekDetails.WorkingDays.Where(x =>
                            x.Day == startWeekDay).Select(y => y.Session).Where(p => p.From <= dtStart && p.To > dtStart).Select(z => z.To).Max();

                        lstNextPrevDaySession = calendarWeekDetails.WorkingDays.Where(x =>
                            x.Day == startWeekDay).Select(y => y.Session).Where(p => p.To > dtStart).OrderBy(y => y.From).ToList();
                    }
                    else if (calendarWeekDetails.WorkingDays.Where(x =>
                        x.Day == startWeekDay).Select(y => y.Session).Where(p => p.From >= dtStart).Count() > 0)
                    {
                        result1 = calendarWeekDetails.WorkingDays.Where(x =>
                            x.Day == startWeekDay).Select(y => y.Session).Where(p => p.From >= dtStart).Select(z => z.From).Min();

                        result2 = calendarWeekDetails.WorkingDays.Where(x =>
                            x.Day == startWeekDay).Select(y => y.Session).Where(p => p.From >= dtStart).Select(z => z.To).Min();

                        lstNextPrevDaySession = calendarWeekDetails.WorkingDays.Where(x =>
                            x.Day == startWeekDay).Select(y => y.Session).Where(p => p.From >= dtStart).OrderBy(y => y.From).ToList();
                    }
                    else
                    {
                        result1 = calendarWeekDetails.WorkingDays.Where(x =>
                            x.Day == WorkingDays[(startDayIndex + 1) % WorkingDays.Count()]).Select(y => y.Session).Select(z => z.From).Min();
                        result2 = calendarWeekDetails.WorkingDays.Where(x =>
                            x.Day == WorkingDays[(startDayIndex + 1) % WorkingDays.Count()]).Select(y => y.Session).Select(z => z.To).Min();

                        lstNextPrevDaySession = calendarWeekDetails.WorkingDays.Where(x =>
                            x.Day == WorkingDays[(startDayIndex + 1) % WorkingDays.Count()]).Select(y => y.Session).OrderBy(y => y.From).ToList();

                        startWeekDay = WorkingDays[(startDayIndex + 1) % WorkingDays.Count()];
                        startDayIndex = WorkingDays.IndexOf(startWeekDay);
                    }

                    if (lstNextPrevDaySession != null && lstNextPrevDaySession.Count > 0)
                    {
                        // dtStartLastIndex is the start weekday's latest session end, and
                        // dtStartFirstIndex is the next working day's earliest session start.
                        // After rebasing they share a date unless the start day has a session
                        // crossing midnight.
                        var dtStartLastIndex = calendarWeekDetails.WorkingDays.Where(
                                x => x.Day == startWeekDay).Select(y => y.Session).Select(z => z.To).Max();
                        var dtStartFirstIndex = calendarWeekDetails.WorkingDays.Where(
                                x => x.Day == WorkingDays[(startDayIndex + 1) % WorkingDays.Count()]).Select(y => y.Session).Select(z => z.From).Min();

                        // Walks the chosen sessions in start order, adding the part of each that
                        // lies between dtStart and dtFinish and advancing dtStart as it goes. It
                        // stops once dtStart reaches dtFinish.
                        foreach (var session in lstNextPrevDaySession)
                        {
                            if (dtStart != dtFinish)
                            {
                                //day start
                                if ((session.From.TimeOfDay <= dtStart.TimeOfDay &&
                                    session.To.TimeOfDay >= dtStart.TimeOfDay) || (session.From <= dtStart && session.To >= dtStart))
                                {
                                    // dtStart lies inside this session, by time of day or by full
                                    // date and time. Example: with a 09:00 to 17:00 session,
                                    // dtStart 10:00 and dtFinish 12:00 on the same day, dMin is
                                    // 420. dtFinish is not past 17:00, so 120 minutes are added
                                    // and dtStart becomes dtFinish.
                                    ts = session.To - dtStart;
                                    var dMin = ts.TotalMinutes;
                                    // If the finish is past this session's end, the whole
                                    // remainder is counted and the next session is tried.
                                    if (dtFinish > dtStart.AddMinutes(dMin))
                                    {
                                        dayTotalMinutes += (session.To - dtStart).TotalMinutes;

                                        // dtStart advances by exactly the minutes just counted,
                                        // which lands it on session.To.
                                        dtStart = dtStart.AddMinutes((session.To - dtStart).TotalMinutes);
                                        continue;
                                    }
                                    else
                                    {
                                        dayTotalMinutes += (dtFinish - dtStart).TotalMinutes;

                                        dtStart = dtFinish;
                                        break;
                                    }
                                }
                                else if (session.From >= dtStart)
                                {
                                    // This session starts after dtStart. dtStart jumps to the
                                    // session's From time on dtStart's own date, then either the
                                    // whole session or only the part up to dtFinish is counted.
                                    ts = session.To - session.From;
                                    var dMin = ts.TotalMinutes;
                                    dtStart = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day, session.From.Hour, session.From.Minute, session.From.Second);
                                    if (dtFinish > dtStart.AddMinutes(dMin))
                                    {
                                        dayTotalMinutes += (session.To - dtStart).TotalMinutes;

                                        // dtStart is placed at the session's end time on its own
                                        // date, ready for the next session in the list.
                                        dtStart = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day, session.To.Hour, session.To.Minute, session.To.Second);
                                    }
                                    else
                                    {
                                        dayTotalMinutes += (dtFinish - dtStart).TotalMinutes;

                                        dtStart = dtFinish;
                                        break;
                                    }
                                }

                                //dt end
                            }
                        }

                        // When the start day has no midnight-crossing session, dtStart moves to
                        // the next calendar date whose weekday has sessions, at the first session
                        // start of the next working day; increment counts the days tried. This
                        // also runs when dtStart has just reached dtFinish, which moves dtStart
                        // past the finish so the day loop below does not run.
                        if (dtFinish >= dtStart && dtStartLastIndex.Day == dtStartFirstIndex.Day)
                        {
                            var increment = 1;
                            result1 = calendarWeekDetails.WorkingDays.Where(
                                x => x.Day == WorkingDays[(startDayIndex + 1) % WorkingDays.Count()]).Select(y => y.Session).Select(z => z.From).Min();

                            while (calendarWeekDetails.WorkingDays.Where(x => (int)x.Day == (int)dtStart.AddDays(increment).DayOfWeek % 7).Count() == 0)
                            {
                                increment++;
                            }

                            dtStart = new DateTime(dtStart.AddDays(increment).Year, dtStart.AddDays(increment).Month, dtStart.AddDays(increment).Day,
                                lstTomorrowSessions[0].From.Hour, lstTomorrowSessions[0].From.Minute, lstTomorrowSessions[0].From.Second);
                            startWeekDay = WorkingDays[(startDayIndex + 1) % WorkingDays.Count()];
                            startDayIndex = WorkingDays.IndexOf(startWeekDay);
                        }

                        // Same holiday skip as before, applied to the new start: each step that
                        // reaches a weekday with sessions moves dtStart one day, to that weekday's
                        // earliest session start.
                        if (calendarWeekDetails.Holidays != null && calendarWeekDetails.Holidays.Count > 0)
                        {
                            while ((calendarWeekDetails.Holidays.Where(x => x.Year == dtStart.Year
                                && x.Month == dtStart.Month && x.Day == dtStart.Day).Distinct().Count()) > 0)
                            {
                                startWeekDay = (DayOfWeek)((int)(startWeekDay + 1) % 7);
                                if (calendarWeekDetails.WorkingDays.Where(x => x.Day == startWeekDay).Count() > 0)
                                {
                                    result1 = calendarWeekDetails.WorkingDays.Where(x => x.Day == startWeekDay).Select(y => y.Session).Select(z => z.From).Min();
                                    dtStart = new DateTime(dtStart.AddDays(1).Year, dtStart.AddDays(1).Month, dtStart.AddDays(1).Day, result1.Hour, result1.Minute, result1.Second);
                                    startWeekDay = dtStart.DayOfWeek;
                                    dtStartDayCount++;
                                }
                            }
                        }

                        // dayIndex is a position in WorkingDays and dayOfWeek is a calendar
                        // weekday number. They advance together, one day per pass, until dtStart
                        // reaches dtFinish.
                        var dayIndex = WorkingDays.IndexOf(startWeekDay);
                        var dayOfWeek = (int)startWeekDay;
                        while (dtFinish > dtStart)
                        {
                            if (calendarWeekDetails.WorkingDays.Where(x => (int)x.Day == (int)dayOfWeek % 7).Count() > 0)
                            {
                                // The sum of TotalMinutes over every entry for the weekday at
                                // dayIndex, which is a full working day in minutes.
                                var tMinTemp = calendarWeekDetails.WorkingDays.Where(
                                    x => x.Day == WorkingDays[(dayIndex) % WorkingDays.Count()]).Select(y => y.TotalMinutes).Sum();

                                // The result of CalculateDayFinish for dtStart and this day's
                                // sessions is compared with dtFinish to choose between counting a
                                // whole day and a partial one.
                                dtStartLastIndex = CalculateDayFinish(dtStart, calendarWeekDetails.WorkingDays.Where(
                                    x => x.Day == WorkingDays[(dayIndex) % WorkingDays.Count()]).Select(y => y.Session).ToList());

                                result1 = calendarWeekDetails.WorkingDays.Where(
                                    x => x.Day == WorkingDays[(dayIndex + 1) % WorkingDays.Count()]).Select(y => y.Session).Select(z => z.From).Min();

                                // When the finish lies beyond this day, the full day is added and
                                // dtStart moves to the next date at the next working day's
                                // earliest session start. For example, with one 09:00 to 17:00
                                // session a day, each such pass adds 480 minutes.
                                if (dtFinish > dtStartLastIndex)
                                {
                                    dtStart = new DateTime(dtStart.AddDays(1).Year, dtStart.AddDays(1).Month, dtStart.AddDays(1).Day,
                                        result1.Hour, result1.Minute, result1.Second);

                                    dayTotalMinutes += tMinTemp;
                                }
                                else if (dtFinish == dtStartLastIndex)
                                {
                                    // A finish equal to that value counts the full day and ends
                                    // the loop.
                                    dtStart = dtFinish;

                                    dayTotalMinutes += tMinTemp;
                                }
                                else
                                {
                                    // On a partial last day, only sessions whose From hour is at
                                    // or after dtStart's hour are used, in start order; minutes
                                    // are not compared. lstTemp1 holds the next working day's
                                    // sessions, used for moving past the last one.
                                    var lstTemp =
                                        calendarWeekDetails.WorkingDays.Where(
                                        x => x.Day == WorkingDays[(dayIndex) % WorkingDays.Count()]).Select(y => y.Session)
                                        .Where(
                                        x => x.From.Hour >= dtStart.Hour).OrderBy(y => y.From).ToList();

                                    var lstTemp1 =
                                        calendarWeekDetails.WorkingDays.Where(
                                        x => x.Day == WorkingDays[(dayIndex + 1) % WorkingDays.Count()]).Select(y => y.Session).OrderBy(y => y.From).ToList();

                                    if (lstTemp.Count > 0)
                                    {
                                        // A session that ends before dtFinish, as judged by
                                        // CalculateSessionFinish, is counted whole, and dtStart
                                        // moves to the next session's start, or to the next date's
                                        // first session after the last one. An exact match counts
                                        // the session whole and stops. Otherwise the minutes from
                                        // CalculateSessionStart(dtFinish, session) up to dtFinish
                                        // are added and dtStart becomes dtFinish.
                                        for (var j = 0; j < lstTemp.Count; j++)
                                        {
                                            if (dtFinish > CalculateSessionFinish(dtStart, lstTemp[j]))
                                            {
                                                dayTotalMinutes += (lstTemp[j].To - lstTemp[j].From).TotalMinutes;

                                                if (lstTemp.Count > (j + 1))
                                                {
                                                    dtStart = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day,
                                                        lstTemp[j + 1].From.Hour, lstTemp[j + 1].From.Minute, lstTemp[j + 1].From.Second);
                                                }
                                                else
                                                {
                                                    dtStart = new DateTime(dtStart.AddDays(1).Year, dtStart.AddDays(1).Month, dtStart.AddDays(1).Day,
                                                        lstTemp1[0].From.Hour, lstTemp1[0].From.Minute, lstTemp1[0].From.Second);
                                                }
                                            }
                                            else if (dtFinish == CalculateSessionFinish(dtStart, lstTemp[j]))
                                            {
                                                dayTotalMinutes += (lstTemp[j].To - lstTemp[j].From).TotalMinutes;

                                                dtStart = new DateTime(dtStart.Year, dtStart.Month, dtStart.Day,
                                                    lstTemp[j].To.Hour, lstTemp[j].To.Minute, lstTemp[j].To.Second);
                                                break;
                                            }
                                            else if (dtFinish > dtStart)
                                            {
                                                dayTotalMinutes += (dtFinish - CalculateSessionStart(dtFinish, lstTemp[j])).TotalMinutes;

                                                dtStart = dtFinish;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // When no session on this day starts at or after dtStart's
                                        // hour, dtStart moves to the next date at the next working
                                        // day's first session start.
                                        dtStart = new DateTime(dtStart.AddDays(1).Year, dtStart.AddDays(1).Month, dtStart.AddDays(1).Day,
                                            lstTemp1[0].From.Hour, lstTemp1[0].From.Minute, lstTemp1[0].From.Second);
                                    }
                                }

                                // Both counters wrap: dayOfWeek from 6 to 0, and dayIndex from the
                                // last list position to 0.
                                dayOfWeek = dayOfWeek == 6 ? 0 : dayOfWeek + 1;
                                dayIndex = dayIndex == WorkingDays.Count() - 1 ? 0 : dayIndex + 1;
                            }
                            else
                            {
                                // For a weekday without sessions, dayOfWeek steps forward until it
                                // reaches one, counting the days in increment; increment is at
                                // least 1 because the first test already failed. dtStart then
                                // moves that many days, to the earliest session start of the entry
                                // after dayIndex.
                                var increment = 0;
                                result1 =
                                    calendarWeekDetails.WorkingDays.Where(
                                    x => x.Day == WorkingDays[(dayIndex + 1) % WorkingDays.Count()]).Select(y => y.Session).Select(z => z.From).Min();

                                while (calendarWeekDetails.WorkingDays.Where(x => (int)x.Day == (int)dayOfWeek % 7).Count() == 0)
                                {
                                    increment++;
                                    dayOfWeek = dayOfWeek == 6 ? 0 : dayOfWeek + 1;
                                }

                                dayIndex = dayIndex == WorkingDays.Count() - 1 ? 0 : dayIndex + 1;
                                dtStart = new DateTime(dtStart.AddDays(increment).Year, dtStart.AddDays(increment).Month, dtStart.AddDays(increment).Day,
                                    result1.Hour, result1.Minute, result1.Second);
                            }

                            #region check incrementDate for working day or Holiday shift

                            // Holiday dates reached by the day loop are skipped one day at a time.
                            // dtStart moves to the earliest session start of the entry after
                            // dayIndex and dayOfWeek follows along; dayIndex advances only once,
                            // however many holidays were skipped.
                            if (calendarWeekDetails.Holidays != null && calendarWeekDetails.Holidays.Count > 0)
                            {
                                var isHolidayDay = 0;
                                result1 = calendarWeekDetails.WorkingDays.Where(
                                    x => x.Day == WorkingDays[(dayIndex + 1) % WorkingDays.Count()]).Select(y => y.Session).Select(z => z.From).Min();
                                while ((calendarWeekDetails.Holidays.Where(x => x.Year == dtStart.Year
                                    && x.Month == dtStart.Month && x.Day == dtStart.Day).Distinct().Count()) > 0)
                                {
                                    dayOfWeek = dayOfWeek == 6 ? 0 : dayOfWeek + 1;
                                    dtStart = new DateTime(dtStart.AddDays(1).Year, dtStart.AddDays(1).Month, dtStart.AddDays(1).Day,
                                     result1.Hour, result1.Minute, result1.Second);
                                    isHolidayDay = 1;
                                }

                                if (isHolidayDay == 1)
                                {
                                    dayIndex = dayIndex == WorkingDays.Count() - 1 ? 0 : dayIndex + 1;
                                }
                            }

                            #endregion check incrementDate for working day or Holiday shift
                        }
                    }
                }

                var Session = 0;
                // The cast to int drops any fraction of HoursPerDay, so 7.5 becomes 7 hours per
                // day.
                Session = (int)calendarWeekDetails.HoursPerDay;

                #region Conversion from Time to Days

                // With HoursPerDay below 1 the division is skipped and the result stays 0.
                // Otherwise minutes become days of that length: 120 minutes at 8 hours gives 120 /
                // 480 = 0.25.
                if (Session > 0)
                {
                    decretVal = (decimal)dayTotalMinutes / (Session * 60);
                }

                #endregion Conversion from Time to Days

                return decretVal;
            }
            finally
            {
                objDebug.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Report);
                objDebug = null;
            }
        }
    }
}
