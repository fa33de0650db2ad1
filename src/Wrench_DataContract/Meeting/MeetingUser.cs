/*
 * Describes one meeting participant by login name, with board id, comments, remarks, calendar id,
 * user type, operation id and status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Meeting User record (Meeting).
    /// </summary>
    [DataContract]
    public class MeetingUser
    {
        [DataMember]
        public int? BOARD_ID { get; set; }
        [DataMember]
        public string COMMENTS { get; set; }
        [DataMember]
        public string LOGIN_NAME { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public string OUTLOOK_CALENDAR_ID { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
        /// <summary>
        /// The only non-nullable member, so an absent STATUS deserializes as 0 and cannot be told
        /// apart from an explicit 0.
        /// </summary>
        [DataMember]
        public int STATUS { get; set; }
        [DataMember]
        public int? USER_TYPE { get; set; }
    }
}
