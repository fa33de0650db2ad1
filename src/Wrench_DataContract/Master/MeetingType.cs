/*
 * Meeting type entry with a nullable id, a name, a nullable MEETING_TYPE_PARENT_ID and a nullable
 * OPERATION_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Meeting Type record (Master).
    /// </summary>
    [DataContract]
    public class MeetingType
    {
        [DataMember]
        public int? MEETING_TYPE_ID { get; set; }
        [DataMember]
        public string MEETING_TYPE_NAME { get; set; }
        [DataMember]
        public int? MEETING_TYPE_PARENT_ID { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        /// <summary>
        /// SL_NO is non-nullable in this type and reads 0 when omitted.
        /// </summary>
        [DataMember]
        public int SL_NO { get; set; }
    }
}
