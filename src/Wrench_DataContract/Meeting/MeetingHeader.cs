/*
 * Holds the header fields of one meeting: subject, venue, reference number, type, access type,
 * times and flags. OPERATION_ID is the only non-nullable member; every other number and both times
 * may be null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Meeting Header record (Meeting).
    /// </summary>
    [DataContract]
    public class MeetingHeader
    {
        [DataMember]
        public string ADDL_DETAILS { get; set; }
        [DataMember]
        public int? CLOSE_ON_ALL_ITEM_CLOSE { get; set; }
        /// <summary>
        /// No rule here ties END_TIME to START_TIME, so an end before the start is accepted.
        /// </summary>
        [DataMember]
        public DateTime? END_TIME { get; set; }
        [DataMember]
        public int? MEETING_ACCESS_TYPE { get; set; }
        [DataMember]
        public int? MEETING_ID { get; set; }
        [DataMember]
        public string MEETING_REF_NO { get; set; }
        [DataMember]
        public int? MEETING_TYPE_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
        /// <summary>
        /// An int?, not a bool, so null or any integer passes through.
        /// </summary>
        [DataMember]
        public int? SKIP_VALIDATION { get; set; }
        [DataMember]
        public DateTime? START_TIME { get; set; }
        [DataMember]
        public string SUBJECT { get; set; }
        [DataMember]
        public string VENUE { get; set; }
    }
}
