/*
 * Describes one delegation: optional from and to dates, an optional delegating user, string flags
 * for action, forward and information, and comments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Delegation Details record (Mail).
    /// </summary>
    [DataContract]
    public class DelegationDetails
    {
        [DataMember]
        public string COMMENTS { get; set; }
        [DataMember]
        public int? DELEGATION_ID { get; set; }
        [DataMember]
        public int? DELEGATION_ITEM_ID { get; set; }
        /// <summary>
        /// Nullable DateTime, so either date can be null, and nothing in this contract checks that
        /// FROM_DATE comes before TO_DATE.
        /// </summary>
        [DataMember]
        public DateTime? FROM_DATE { get; set; }
        [DataMember]
        public int? FROM_USER { get; set; }
        [DataMember]
        public string IS_ACTION { get; set; }
        [DataMember]
        public string IS_FORWARD { get; set; }
        [DataMember]
        public string IS_INFORMATION { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public DateTime? TO_DATE { get; set; }
    }
}
