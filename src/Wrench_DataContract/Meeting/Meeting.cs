/*
 * Aggregates one meeting: a header plus lists of agenda items, attachments, deliverables, users,
 * external users, mails and minutes, and a non-nullable PROCESS_ID. MeetingRequest carries a list
 * of these. Each Minute in turn nests its own header, actionees, attachments, escalations and
 * non-invitees.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Meeting record (Meeting).
    /// </summary>
    [DataContract]
    public class Meeting
    {
        [DataMember]
        public int PROCESS_ID { get; set; }
        /// <summary>
        /// Lists start as null, so an omitted collection arrives null rather than empty.
        /// </summary>
        [DataMember]
        public List<MeetingAgenda> meetingAgendas { get; set; }
        [DataMember]
        public List<MeetingAttachment> meetingAttachments { get; set; }
        [DataMember]
        public List<MeetingDeliverable> meetingDeliverables { get; set; }
        [DataMember]
        public List<MeetingExternalUser> meetingExternalUsers { get; set; }
        [DataMember]
        public MeetingHeader meetingHeader { get; set; }
        [DataMember]
        public List<MeetingMail> meetingMails { get; set; }
        [DataMember]
        public List<MeetingUser> meetingUsers { get; set; }
        [DataMember]
        public List<Minute> minutes { get; set; }
    }
}
