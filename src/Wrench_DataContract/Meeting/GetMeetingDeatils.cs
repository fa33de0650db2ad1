/*
 * Names one meeting by a non-nullable MEETING_ID, which reads as 0 when absent. It lists requested
 * properties as plain integers and has no Token.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Get Meeting Deatils record (Meeting).
    /// </summary>
    [DataContract]
    public class GetMeetingDeatils
    {
        [DataMember]
        public int MEETING_ID { get; set; }
        [DataMember]
        public List<int> meetingProperty { get; set; }
    }
}
