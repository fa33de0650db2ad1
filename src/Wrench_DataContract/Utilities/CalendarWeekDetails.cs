/*
 * Describes a calendar's working week: its id, hours per day, the holiday dates and the working
 * days.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Calendar Week Details record (Utilities).
    /// </summary>
    [DataContract]
    public class CalendarWeekDetails
    {
        [DataMember]
        public int CalendarId { get; set; }
        /// <summary>
        /// Starts as an empty list for objects built with new, so callers can add to it directly; a
        /// serializer that bypasses constructors does not run this initializer.
        /// </summary>
        [DataMember]
        public List<DateTime> Holidays { get; set; } = new List<DateTime>();
        [DataMember]
        public decimal HoursPerDay { get; set; }
        [DataMember]
        public List<Wrench_DataContract.Database.Outputs.CalendarWorkingDay> WorkingDays { get; set; } = new List<Wrench_DataContract.Database.Outputs.CalendarWorkingDay>();
    }
}
