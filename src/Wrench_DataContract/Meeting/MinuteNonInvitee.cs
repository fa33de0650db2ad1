/*
 * Names one non-invitee of a minute by LOGIN_NAME, with an IS_VALID integer that reads 0 when
 * absent and an optional operation id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Minute Non Invitee record (Meeting).
    /// </summary>
    [DataContract]
    public class MinuteNonInvitee
    {
        [DataMember]
        public int IS_VALID { get; set; }
        [DataMember]
        public string LOGIN_NAME { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
    }
}
