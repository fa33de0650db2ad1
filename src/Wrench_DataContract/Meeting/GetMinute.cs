/*
 * Asks for one minute by MINUTES_ID together with a Token; an absent id reads as 0 because the
 * member is not nullable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Get Minute record (Meeting).
    /// </summary>
    [DataContract]
    public class GetMinute
    {
        [DataMember]
        public int MINUTES_ID { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
