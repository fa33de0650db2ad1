using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region GetNextDate / GetPreviousDate

        /// <summary>
        /// Forward pass of GetScheduleDate: walks from dtStart through the working sessions of the calendar until
        /// iMinutes working minutes are used, and returns that moment. Holidays and weekdays with no session are
        /// passed over. A date that is a start (a lag, or a start-to-start late date) never ends on the end of a
        /// session: it goes on to the start of the next one. A calendar with no working time counts plain minutes.
        /// </summary>
        /// <param name="calendarWeekDetails">Working sessions and holidays of the calendar.</param>
        /// <param name="dtStart">Moment to count from.</param>
        /// <param name="iMinutes">Working minutes to move forward.</param>
        /// <param name="calculateLag">The result is the start that follows a lag.</param>
        /// <param name="bSSLateDates">The result is a start-to-start late date.</param>
        /// <returns>The moment iMinutes working minutes after dtStart.</returns>
        public DateTime GetNextDate(CalendarWeekDetails calendarWeekDetails, DateTime dtStart, int iMinutes, bool calculateLag = false, bool bSSLateDates = false)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DateTime dtCurrent = dtStart;
            double dRemaining = iMinutes;
            bool bIsStart = calculateLag || bSSLateDates;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnter);

                if (!HasWorkingTime(calendarWeekDetails))
                {
                    return dtStart.AddMinutes(iMinutes);
                }

                if (dRemaining <= 0 && !bIsStart)
                {
                    return dtStart;
                }

                // The walk begins a day early so that a session crossing midnight into dtStart's day is counted.
                for (DateTime dtDay = dtStart.Date.AddDays(-1); ; dtDay = dtDay.AddDays(1))
                {
                    foreach (CalendarDaySession oSession in GetDaySessions(calendarWeekDetails, dtDay))
                    {
                        if (oSession.To <= dtCurrent)
                        {
                            continue;
                        }
                        DateTime dtBegin = oSession.From > dtCurrent ? oSession.From : dtCurrent;
                        double dAvailable = (oSession.To - dtBegin).TotalMinutes;
                        if (dRemaining < dAvailable || (dRemaining == dAvailable && !bIsStart))
                        {
                            return dtBegin.AddMinutes(dRemaining);
                        }
                        dRemaining -= dAvailable;
                        dtCurrent = oSession.To;
                    }
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiag = null;
            }
        }

        /// <summary>
        /// Backward pass of GetScheduleDate: walks back from dtStart through the working sessions of the calendar
        /// until iMinutes working minutes are used, and returns that moment. Holidays and weekdays with no session
        /// are passed over. A date that ends a lag never lands on the start of a session: it goes back to the end
        /// of the session before. A calendar with no working time counts plain minutes.
        /// </summary>
        /// <param name="calendarWeekDetails">Working sessions and holidays of the calendar.</param>
        /// <param name="dtStart">Moment to count back from.</param>
        /// <param name="iMinutes">Working minutes to move back.</param>
        /// <param name="calculateLag">The result is the finish that comes before a lag.</param>
        /// <returns>The moment iMinutes working minutes before dtStart.</returns>
        public DateTime GetPreviousDate(CalendarWeekDetails calendarWeekDetails, DateTime dtStart, int iMinutes, bool calculateLag = false)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DateTime dtCurrent = dtStart;
            double dRemaining = iMinutes;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnter);

                if (!HasWorkingTime(calendarWeekDetails))
                {
                    return dtStart.AddMinutes(0 - iMinutes);
                }

                if (dRemaining <= 0 && !calculateLag)
                {
                    return dtStart;
                }

                for (DateTime dtDay = dtStart.Date; ; dtDay = dtDay.AddDays(-1))
                {
                    foreach (CalendarDaySession oSession in GetDaySessions(calendarWeekDetails, dtDay).OrderByDescending(x => x.From))
                    {
                        if (oSession.From >= dtCurrent)
                        {
                            continue;
                        }
                        DateTime dtEnd = oSession.To < dtCurrent ? oSession.To : dtCurrent;
                        double dAvailable = (dtEnd - oSession.From).TotalMinutes;
                        if (dRemaining < dAvailable || (dRemaining == dAvailable && !calculateLag))
                        {
                            return dtEnd.AddMinutes(0 - dRemaining);
                        }
                        dRemaining -= dAvailable;
                        dtCurrent = oSession.From;
                    }
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiag = null;
            }
        }

        /// <summary>True when some weekday of the calendar has a session of some length.</summary>
        private bool HasWorkingTime(CalendarWeekDetails calendarWeekDetails)
        {
            return calendarWeekDetails != null && calendarWeekDetails.WorkingDays != null &&
                   calendarWeekDetails.WorkingDays.Any(x => x.Session != null &&
                       (x.Session.From.Day != x.Session.To.Day || x.Session.To.TimeOfDay > x.Session.From.TimeOfDay));
        }

        /// <summary>
        /// The working sessions of one date in From order, placed on that date (a session whose From and To fall on
        /// different days ends on the next date); none on a holiday.
        /// </summary>
        private List<CalendarDaySession> GetDaySessions(CalendarWeekDetails calendarWeekDetails, DateTime dtDay)
        {
            if (calendarWeekDetails.Holidays != null && calendarWeekDetails.Holidays.Any(x => x.Date == dtDay.Date))
            {
                return new List<CalendarDaySession>();
            }
            return calendarWeekDetails.WorkingDays.Where(x => x.Day == dtDay.DayOfWeek && x.Session != null)
                .Select(x => new CalendarDaySession
                {
                    From = dtDay.Date + x.Session.From.TimeOfDay,
                    To = dtDay.Date.AddDays(x.Session.From.Day != x.Session.To.Day ? 1 : 0) + x.Session.To.TimeOfDay
                })
                .OrderBy(x => x.From).ToList();
        }

        #endregion
    }
}
