using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Database.Outputs
{
    /// <summary>
    /// Calendar Working Day record (Outputs).
    /// </summary>
    [DataContract]
    public class CalendarWorkingDay
    {
        [DataMember]
        public DayOfWeek Day { get; set; }
        [DataMember]
        public Wrench_DataContract.Utilities.CalendarDaySession Session { get; set; }
        /// <summary>Working minutes of the session (From to To).</summary>
        public double TotalMinutes
        {
            get { return Session == null ? 0D : (Session.To - Session.From).TotalMinutes; }
        }
    }
}
