using System;
using System.Linq;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region GetClosestStartDateInCalendar

        /// <summary>
        /// Moves a date forward to the first day of the calendar that is a working weekday and not a
        /// holiday; the time of day is kept (only weekends and holidays count, as for effort-driven
        /// predecessors). A calendar with no working days leaves the date as it is.
        /// </summary>
        /// <param name="currentDate">The date to place.</param>
        /// <param name="calendarWeekDetails">Working weekdays and holidays of the calendar.</param>
        /// <returns>The closest start date at or after currentDate.</returns>
        public DateTime GetClosestStartDateInCalendar(DateTime currentDate, CalendarWeekDetails calendarWeekDetails)
        {
            DateTime startDate = currentDate;
            if (calendarWeekDetails == null || calendarWeekDetails.WorkingDays == null || calendarWeekDetails.WorkingDays.Count == 0)
            {
                return startDate;
            }
            while (!calendarWeekDetails.WorkingDays.Any(x => x.Day == startDate.DayOfWeek)
                || (calendarWeekDetails.Holidays != null && calendarWeekDetails.Holidays.Any(h => h.Date == startDate.Date)))
            {
                startDate = startDate.AddDays(1);
            }
            return startDate;
        }

        #endregion GetClosestStartDateInCalendar
    }
}
