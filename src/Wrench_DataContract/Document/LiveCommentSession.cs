/*
 * Holds one live comment session's scalar fields and is nested in LiveCommentSessions. SESSION_ID
 * and OPERATION_ID are plain ints that read 0 when omitted, while EXPIRY_DATE, REMINDER_DAYS and
 * VIEWER_TYPE_ID may be null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Live Comment Session record (Document).
    /// </summary>
    [DataContract]
    public class LiveCommentSession
    {
        [DataMember]
        public DateTime? EXPIRY_DATE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
        [DataMember]
        public int? REMINDER_DAYS { get; set; }
        [DataMember]
        public int SESSION_ID { get; set; }
        [DataMember]
        public string SESSION_NAME { get; set; }
        [DataMember]
        public int? VIEWER_TYPE_ID { get; set; }
    }
}
