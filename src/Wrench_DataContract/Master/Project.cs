/*
 * Carries one project record as a data contract; each of its seven properties is marked for
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Project record (Master).
    /// </summary>
    [DataContract]
    public class Project
    {
        [DataMember]
        public int? PROJECT_ID { get; set; }
        [DataMember]
        public string PROJECT_CODE { get; set; }
        [DataMember]
        public string PROJECT_NAME { get; set; }
        [DataMember]
        public int? PLANT_ID { get; set; }
        [DataMember]
        public DateTime? START_DATE { get; set; }
        [DataMember]
        public DateTime? END_DATE { get; set; }
        /// <summary>
        /// Unlike the nullable fields, this is a plain int, so it is always serialized and reads 0
        /// when unset.
        /// </summary>
        [DataMember]
        public int IS_ACTIVE { get; set; }
    }
}
