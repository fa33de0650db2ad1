/*
 * Describes one item attached to a minute, pointing to it by OBJECT_ID and OBJECT_TYPE, with a
 * description and an optional type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Minute Attachment record (Meeting).
    /// </summary>
    [DataContract]
    public class MinuteAttachment
    {
        [DataMember]
        public string ATTACHMENT_DESCRIPTION { get; set; }
        [DataMember]
        public int? ATTACHMENT_TYPE { get; set; }
        /// <summary>
        /// Non-nullable here, unlike in MeetingDeliverable, so an absent OBJECT_ID reads as 0.
        /// </summary>
        [DataMember]
        public int OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
