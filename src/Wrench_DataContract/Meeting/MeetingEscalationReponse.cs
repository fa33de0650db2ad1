/*
 * Returns a list of ProcessDetail records from Wrench_DataContract.Utilities together with a
 * Token; these are the only two serialized members.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using Wrench_DataContract.Utilities;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Meeting Escalation Reponse record (Meeting).
    /// </summary>
    [DataContract]
    public class MeetingEscalationReponse
    {
        [DataMember]
        public List<ProcessDetail> ProcessDetails { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
