/*
 * Points to one deliverable by nullable OBJECT_ID and OBJECT_TYPE, with remarks and a non-nullable
 * OPERATION_ID that reads as 0 when absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Meeting Deliverable record (Meeting).
    /// </summary>
    [DataContract]
    public class MeetingDeliverable
    {
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
    }
}
