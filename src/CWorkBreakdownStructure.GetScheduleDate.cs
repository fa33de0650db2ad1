/*
 * Turns calendar session rules and working-time durations into concrete dates for the work
 * breakdown structure. Session start and finish combine a given date with a session's From and To
 * clock times, and the finish moves to the next day when From and To fall on different days.
 * GetScheduleDate converts a duration in days into minutes using the calendar's hours per day,
 * then hands it to GetNextDate or GetPreviousDate to move forward or backward through the
 * calendar. Each method wraps its work in enter and exit diagnostics built on the shared moBaton
 * field.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using System.Security.Principal;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Calendar Section

        /// <summary>
        /// Returns calculated session finish date based on the 
        /// rules set in the calendar for that session
        /// </summary>
        public DateTime CalculateSessionFinish(DateTime currentDate, CalendarDaySession daySession)
        {
            // The exit trace is in a finally block, so it is recorded even when building a
            // DateTime throws.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DateTime dtFinish = DateTime.MinValue;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnter);

                // Different day components mark a session that runs past midnight, for example
                // From 22:00 on one day and To 06:00 on the next. Only To's clock time is used,
                // placed on the day after currentDate.
                if (daySession.From.Day != daySession.To.Day)
                {
                    dtFinish = new DateTime(currentDate.AddDays(1).Year, currentDate.AddDays(1).Month, 
                        currentDate.AddDays(1).Day, daySession.To.Hour, daySession.To.Minute, daySession.To.Second);
                }
                else
                {
                    // For a same-day session, the finish is currentDate's date with To's hour,
                    // minute and second. Any time of day already in currentDate is discarded.
                    dtFinish = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, 
                        daySession.To.Hour, daySession.To.Minute, daySession.To.Second);
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiag = null;
            }

            return dtFinish;
        }

        /// <summary>
        /// Returns calculated session start date based on the 
        /// rules set in the calendar for that session
        /// </summary>
        public DateTime CalculateSessionStart(DateTime currentDate, CalendarDaySession daySession)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DateTime dtStart = DateTime.MinValue;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnter);

                if (daySession.From.Day != daySession.To.Day)
                {
                    // For a midnight-crossing session, a currentDate equal to the From time on its
                    // own day is the start of that day's session, so the start stays on currentDate.
                    if (currentDate == new DateTime(currentDate.Year, currentDate.Month, 
                        currentDate.Day, daySession.From.Hour, daySession.From.Minute, daySession.From.Second))
                    {
                        dtStart = new DateTime(currentDate.Year, 
                                    currentDate.Month, currentDate.Day, 
                                    daySession.From.Hour, daySession.From.Minute, daySession.From.Second);
                    }
                    else
                    {
                        dtStart = new DateTime(currentDate.Year, currentDate.Month, 
                                currentDate.Day, daySession.From.Hour, daySession.From.Minute, daySession.From.Second);
                    }
                }
                else
                {
                    // For a same-day session, the start is currentDate's date at From's clock
                    // time. The midnight-crossing branches above build this same value.
                    dtStart = new DateTime(currentDate.Year, currentDate.Month, 
                        currentDate.Day, daySession.From.Hour, daySession.From.Minute, daySession.From.Second);
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiag = null;
            }

            return dtStart;
        }

        /// <summary>
        /// Returns date obtained by moving the given duration forward
        /// or backward through the working calendar
        /// </summary>
        public DateTime GetScheduleDate(CalendarWeekDetails calendarWeekDetails,
                                                DateTime dtStart, decimal iDuration, bool calculateLag = false, 
                                                bool calculateLateDates = false, bool bSSLateDates = false)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            DateTime dtFinish = DateTime.MinValue;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnter);

                // Converts days to working minutes. For example, 1.5 days at 8 hours per day gives
                // 1.5 × 8 × 60 = 720.
                iDuration = iDuration * calendarWeekDetails.HoursPerDay * 60;

                // A zero duration goes forward when calculateLateDates is false. The int casts
                // drop fractional minutes, so 4.8 becomes 4. A positive duration with
                // calculateLateDates true matches neither branch, so the method returns
                // DateTime.MinValue.
                if (iDuration >= 0 && !calculateLateDates)
                {
                    // Forward Pass
                    dtFinish = GetNextDate(calendarWeekDetails, dtStart, (int)iDuration, calculateLag, bSSLateDates);
                }
                else if (iDuration <= 0)
                {
                    // Backward pass
                    iDuration = 0 - iDuration;
                    // Negating gives GetPreviousDate a non-negative minute count, so -720 becomes
                    // 720. bSSLateDates is not passed on this path.
                    dtFinish = GetPreviousDate(calendarWeekDetails, dtStart, (int)iDuration, calculateLag);
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiag = null;
            }

            return dtFinish;
        }

        #endregion
    }
}
