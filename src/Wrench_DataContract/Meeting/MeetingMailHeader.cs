/*
 * Heads one meeting mail with an optional meeting id and operation id, a list of minute ids and
 * free-form extra information.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Meeting Mail Header record (Meeting).
    /// </summary>
    [DataContract]
    public class MeetingMailHeader
    {
        /// <summary>
        /// Each key maps to a list of strings, so one key can carry several values.
        /// </summary>
        [DataMember]
        public Dictionary<string, List<string>> AdditionalInformation { get; set; }
        [DataMember]
        public int? MEETING_ID { get; set; }
        /// <summary>
        /// A list, so it can hold zero or several minute ids.
        /// </summary>
        [DataMember]
        public List<int> MINUTE_ID { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
    }
}
