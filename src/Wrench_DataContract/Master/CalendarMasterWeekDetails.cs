/*
 * Describes one week-detail row of a calendar: a day status, up to five sessions each with a start
 * and an end time, and an optional week id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Calendar Master Week Details record (Master).
    /// </summary>
    [DataContract]
    public class CalendarMasterWeekDetails
    {
        [DataMember]
        public int DAY_STATUS { get; set; }
        [DataMember]
        public DateTime? SESSION1_FROM { get; set; }
        /// <summary>
        /// The end times are plain DateTime while the starts are nullable, so an end left out of
        /// the payload becomes DateTime.MinValue rather than null.
        /// </summary>
        [DataMember]
        public DateTime SESSION1_TO { get; set; }
        [DataMember]
        public DateTime? SESSION2_FROM { get; set; }
        [DataMember]
        public DateTime SESSION2_TO { get; set; }
        [DataMember]
        public DateTime? SESSION3_FROM { get; set; }
        [DataMember]
        public DateTime SESSION3_TO { get; set; }
        [DataMember]
        public DateTime? SESSION4_FROM { get; set; }
        [DataMember]
        public DateTime SESSION4_TO { get; set; }
        [DataMember]
        public DateTime? SESSION5_FROM { get; set; }
        [DataMember]
        public DateTime SESSION5_TO { get; set; }
        [DataMember]
        public int? WEEK_ID { get; set; }
    }
}
