/*
 * Holds one escalation step of a minute: its id, operation id, optional user and optional
 * duration.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Minute Escalation record (Meeting).
    /// </summary>
    [DataContract]
    public class MinuteEscalation
    {
        /// <summary>
        /// A double with no unit or range set in this type; null means no duration was sent.
        /// </summary>
        [DataMember]
        public double? DURATION { get; set; }
        [DataMember]
        public int MINUTES_ESCALATION_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
    }
}
