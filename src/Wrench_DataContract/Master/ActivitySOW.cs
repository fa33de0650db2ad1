/*
 * Describes one SOW entry of an activity, with a nullable id, a description, an active flag and an
 * OPERATION_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Activity SOW record (Master).
    /// </summary>
    [DataContract]
    public class ActivitySOW
    {
        /// <summary>
        /// Null when the payload leaves it out.
        /// </summary>
        [DataMember]
        public int? SOW_ID { get; set; }
        [DataMember]
        public string SOW_DESCRIPTION { get; set; }
        [DataMember]
        public int IS_ACTIVE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
