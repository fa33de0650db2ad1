using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Meeting Reponse record (Meeting).
    /// </summary>
    [DataContract]
    public class MeetingReponse
    {
        [DataMember]
        public List<OutputCreateMeeting> OutputCreateMeetings { get; set; }
        [DataMember]
        public List<OutputMinutes> OutputCreateMinutes { get; set; }
        [DataMember]
        public string ProcessDetails { get; set; }
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public string meetingMailDetails { get; set; }
    }
}
