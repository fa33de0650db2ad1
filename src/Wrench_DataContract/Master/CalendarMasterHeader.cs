/*
 * Describes one calendar: its id, name, year range, hour totals and week settings, plus ids of
 * other calendars to create it from or to copy holidays, week starts or working time from.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Calendar Master Header record (Master).
    /// </summary>
    [DataContract]
    public class CalendarMasterHeader
    {
        [DataMember]
        public int? CALENDAR_ID { get; set; }
        [DataMember]
        public string CALENDAR_NAME { get; set; }
        [DataMember]
        public DateTime? CALENDAR_YEAR_FROM { get; set; }
        [DataMember]
        public DateTime? CALENDAR_YEAR_TO { get; set; }
        /// <summary>
        /// Each of these four source ids is nullable, and null means the payload gives no source
        /// calendar for that part.
        /// </summary>
        [DataMember]
        public int? COPY_HOLIDAY_FROM_CALENDAR_ID { get; set; }
        [DataMember]
        public int? COPY_WEEKSTARTS_FROM_CALENDAR_ID { get; set; }
        [DataMember]
        public int? COPY_WORKINGTIME_FROM_CALENDAR_ID { get; set; }
        [DataMember]
        public int? CREATE_FROM_CALENDAR_ID { get; set; }
        [DataMember]
        public int? HOURS_DAY { get; set; }
        /// <summary>
        /// The only decimal among the hour totals; HOURS_DAY and HOURS_WEEK are whole numbers.
        /// </summary>
        [DataMember]
        public decimal? HOURS_MONTH { get; set; }
        [DataMember]
        public int? HOURS_WEEK { get; set; }
        [DataMember]
        public int? WEEK_STARTS_ON { get; set; }
        [DataMember]
        public int? WEEK_TYPE { get; set; }
    }
}
