/*
 * Output data contract that wraps a list of CalendarHolidayDict entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Database.Outputs
{
    /// <summary>
    /// Calendar Holiday Details record (Outputs).
    /// </summary>
    [DataContract]
    public class CalendarHolidayDetails
    {
        /// <summary>
        /// Starts as an empty list when built with new, so code can add entries without a null
        /// check.
        /// </summary>
        [DataMember]
        public List<CalendarHolidayDict> HolidayDict { get; set; } = new List<CalendarHolidayDict>();
    }
}
