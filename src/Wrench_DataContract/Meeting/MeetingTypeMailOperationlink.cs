/*
 * Links a meeting type and template to an operation through MEETING_OPERATION_ID. The two plain
 * int ids read as 0 when absent, while the type and template ids may be null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Meeting Type Mail Operationlink record (Meeting).
    /// </summary>
    [DataContract]
    public class MeetingTypeMailOperationlink
    {
        [DataMember]
        public int MEETING_OPERATION_ID { get; set; }
        [DataMember]
        public int? MEETING_TEMPLATE_ID { get; set; }
        [DataMember]
        public int? MEETING_TYPE_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
