/*
 * Groups the created minute ids of one meeting under its MEETING_ID and PROCESS_ID; MeetingReponse
 * exposes a list of these as OutputCreateMinutes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Output Minutes record (Meeting).
    /// </summary>
    [DataContract]
    public class OutputMinutes
    {
        [DataMember]
        public int MEETING_ID { get; set; }
        [DataMember]
        public int PROCESS_ID { get; set; }
        [DataMember]
        public List<OutputMinute> outputMinutes { get; set; }
    }
}
