/*
 * Returns the results of meeting calls: created meetings, created minutes, process details, a
 * Token and mail details.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using Wrench_DataContract.Utilities;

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
        public List<ProcessDetail> ProcessDetails { get; set; }
        [DataMember]
        public string Token { get; set; }
        /// <summary>
        /// Keyed by string; each value is a list of rows, and each row is a list of BaseDataType
        /// values. For example, meetingMailDetails[key][0][2] is the third value of the first row
        /// for that key.
        /// </summary>
        [DataMember]
        public Dictionary<string, List<List<BaseDataType>>> meetingMailDetails { get; set; }
    }
}
