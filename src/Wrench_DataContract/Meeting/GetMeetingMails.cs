/*
 * Pairs a Token with a list of MeetingMail records, each bundling a mail header with its user and
 * external-user recipients.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Get Meeting Mails record (Meeting).
    /// </summary>
    [DataContract]
    public class GetMeetingMails
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<MeetingMail> meetingMails { get; set; }
    }
}
