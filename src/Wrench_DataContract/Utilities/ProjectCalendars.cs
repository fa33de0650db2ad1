/*
 * Data contract wrapping a list of CalendarWeekDetails records.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Project Calendars record (Utilities).
    /// </summary>
    [DataContract]
    public class ProjectCalendars
    {
        /// <summary>
        /// Null, not an empty list, when the sender leaves it out.
        /// </summary>
        [DataMember]
        public List<CalendarWeekDetails> ProjectCalendarList { get; set; }
    }
}
