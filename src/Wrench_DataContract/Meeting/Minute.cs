/*
 * Aggregates one minute: its header plus lists of actionees, attachments, escalations and
 * non-invitees; Meeting carries a list of these.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Minute record (Meeting).
    /// </summary>
    [DataContract]
    public class Minute
    {
        /// <summary>
        /// The lists are uninitialized, so absent ones arrive as null rather than empty.
        /// </summary>
        [DataMember]
        public List<MinuteActionee> MinuteActionee { get; set; }
        [DataMember]
        public List<MinuteAttachment> MinuteAttachment { get; set; }
        [DataMember]
        public List<MinuteEscalation> MinuteEscalations { get; set; }
        [DataMember]
        public MinuteHeader MinuteHeader { get; set; }
        [DataMember]
        public List<MinuteNonInvitee> MinuteNonInvitee { get; set; }
    }
}
