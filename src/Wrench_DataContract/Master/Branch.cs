/*
 * Describes one branch: a nullable id, a code, a name, the nullable id of its unit and an active
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Branch record (Master).
    /// </summary>
    [DataContract]
    public class Branch
    {
        [DataMember]
        public int? BRANCH_ID { get; set; }
        [DataMember]
        public string BRANCH_CODE { get; set; }
        [DataMember]
        public string BRANCH_NAME { get; set; }
        /// <summary>
        /// Null when the payload names no unit for the branch.
        /// </summary>
        [DataMember]
        public int? UNIT_ID { get; set; }
        [DataMember]
        public int IS_ACTIVE { get; set; }
    }
}
