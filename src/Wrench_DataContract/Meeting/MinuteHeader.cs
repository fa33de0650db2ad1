/*
 * Holds the header of one minute: title, description, comments, remarks, priority, due date,
 * completion type, and ids for a meeting, an agenda item and a referenced minute. Every id here is
 * nullable, so any of them may be missing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Minute Header record (Meeting).
    /// </summary>
    [DataContract]
    public class MinuteHeader
    {
        [DataMember]
        public int? AGENDA_ID { get; set; }
        [DataMember]
        public string COMMENTS { get; set; }
        [DataMember]
        public int? COMPLETION_TYPE { get; set; }
        [DataMember]
        public string DESCRIPTION { get; set; }
        [DataMember]
        public DateTime? DUE_DATE { get; set; }
        /// <summary>
        /// A non-nullable bool, so it reads as false when absent.
        /// </summary>
        [DataMember]
        public bool IS_DELETE_ALL_ESCALATIONS { get; set; }
        [DataMember]
        public int? MEETING_ID { get; set; }
        [DataMember]
        public int? MINUTES_ID { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        /// <summary>
        /// A string, so no set of allowed values is enforced here.
        /// </summary>
        [DataMember]
        public string PRIORITY { get; set; }
        [DataMember]
        public int? REF_MINUTES_ID { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
        [DataMember]
        public int? SKIP_VALIDATION { get; set; }
        [DataMember]
        public string TITLE { get; set; }
    }
}
