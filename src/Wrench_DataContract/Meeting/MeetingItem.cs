using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Meeting Item record (Meeting).
    /// </summary>
    [DataContract]
    public class MeetingItem
    {
        [DataMember]
        public int PROCESS_ID { get; set; }
        [DataMember]
        public MeetingHeader meetingHeader { get; set; }
        [DataMember]
        public List<MeetingMail> meetingMails { get; set; }
        [DataMember]
        public List<Minute> minutes { get; set; }
    }
}
