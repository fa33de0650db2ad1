/*
 * Holds the core of a change request: cause code, priority, description, reason and remarks, keyed
 * by REQUEST_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// CRRequest Details record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class CRRequestDetails
    {
        [DataMember]
        public int? CAUSE_CODE_ID { get; set; }
        [DataMember]
        public string CHANGE_DESCRIPTION { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        /// <summary>
        /// The only non-nullable member, so it is 0 when omitted, while cause code, priority and
        /// operation id may be null.
        /// </summary>
        [DataMember]
        public int REQUEST_ID { get; set; }
        [DataMember]
        public int? PRIORITY { get; set; }
        [DataMember]
        public string REASON_FOR_CHANGE { get; set; }
        [DataMember]
        public string REQUEST_REMARKS { get; set; }
    }
}
