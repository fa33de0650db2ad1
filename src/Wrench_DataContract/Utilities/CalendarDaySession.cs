/*
 * Holds one session of a calendar day as a pair of From and To DateTime values; the type does not
 * order the two.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Calendar Day Session record (Utilities).
    /// </summary>
    [DataContract]
    public class CalendarDaySession
    {
        [DataMember]
        public DateTime From { get; set; }
        [DataMember]
        public DateTime To { get; set; }
    }
}
