/*
 * Bundles one mail's header with its user and external-user recipient lists and an optional
 * PROCESS_ID; GetMeetingMails and Meeting both carry lists of these.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Meeting Mail record (Meeting).
    /// </summary>
    [DataContract]
    public class MeetingMail
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        /// <summary>
        /// Reuses MeetingExternalUser and MeetingUser, so changing those types changes this payload
        /// too.
        /// </summary>
        [DataMember]
        public List<MeetingExternalUser> meetingMailExternalUsers { get; set; }
        [DataMember]
        public MeetingMailHeader meetingMailHeader { get; set; }
        [DataMember]
        public List<MeetingUser> meetingMailUsers { get; set; }
    }
}
