/*
 * Carries a Token and a list of Meeting aggregates, so one request can hold several meetings, each
 * with its own header, users and minutes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Request body for Meeting (Meeting).
    /// </summary>
    [DataContract]
    public class MeetingRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<Meeting> meeting { get; set; }
    }
}
