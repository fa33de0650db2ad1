/*
 * Describes one external participant by e-mail address, with an optional calendar id, remarks,
 * user type and operation id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Meeting
{
    /// <summary>
    /// Meeting External User record (Meeting).
    /// </summary>
    [DataContract]
    public class MeetingExternalUser
    {
        /// <summary>
        /// Kept as a plain string; no address format check is done here.
        /// </summary>
        [DataMember]
        public string EXTERNAL_EMAIL_ID { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public string OUTLOOK_CALENDAR_ID { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
        [DataMember]
        public int? USER_TYPE { get; set; }
    }
}
