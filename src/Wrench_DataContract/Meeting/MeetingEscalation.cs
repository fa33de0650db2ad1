/*
 * Pairs a Token with an optional USER_ID; because the member is nullable, a null USER_ID stays
 * distinct from 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Meeting Escalation record (Meeting).
    /// </summary>
    [DataContract]
    public class MeetingEscalation
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
    }
}
