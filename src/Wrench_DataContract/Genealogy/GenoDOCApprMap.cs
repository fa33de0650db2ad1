/*
 * Carries one approval-status mapping row as a serialized data contract. Each DataMember property
 * is written under its own name, and any string member that is not set travels as null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Geno DOCAppr Map record (Genealogy).
    /// </summary>
    [DataContract]
    public class GenoDOCApprMap
    {
        [DataMember]
        public string APP_STAT_CODE { get; set; }
        [DataMember]
        public string CLIENT_CODE { get; set; }
        [DataMember]
        public string DESCRIPTION { get; set; }
        [DataMember]
        public string FIRST_ANTICIPATED { get; set; }
        [DataMember]
        public string RESPONSE_VALUE { get; set; }
        [DataMember]
        public string REVISION_REQUIRED { get; set; }
        /// <summary>
        /// Non-nullable, so a sender that leaves it out produces 0 after deserialization.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
