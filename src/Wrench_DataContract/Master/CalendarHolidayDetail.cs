/*
 * Carries one holiday of a calendar, with a description and an optional date, inside
 * CalendarMaster.calendarHolidayDetails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Calendar Holiday Detail record (Master).
    /// </summary>
    [DataContract]
    public class CalendarHolidayDetail
    {
        [DataMember]
        public string DESCRIPTION { get; set; }
        /// <summary>
        /// Nullable, so a holiday may travel without a date.
        /// </summary>
        [DataMember]
        public DateTime? HOLIDAY_DATE { get; set; }
        [DataMember]
        public int HOLIDAY_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
