/*
 * Asks for one meeting by MEETING_ID, with a Token and a list of requested properties.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Get Meeting record (Meeting).
    /// </summary>
    [DataContract]
    public class GetMeeting
    {
        [DataMember]
        public int MEETING_ID { get; set; }
        [DataMember]
        public string Token { get; set; }
        /// <summary>
        /// Typed by the shared MeetingProperty type here, whereas GetMeetingDeatils carries the
        /// same member as List&lt;int&gt;.
        /// </summary>
        [DataMember]
        public List<Wrench_Shared.CEnumerator.Meeting.MeetingProperty> meetingProperty { get; set; }
    }
}
