/*
 * Assigns one user to a workflow stage with a resource type, sequence, lock sequence, optional
 * plan date and optional external operation id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// Submit WFResource record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class SubmitWFResource
    {
        [DataMember]
        public int? EXTERNAL_OPERATION_ID { get; set; }
        [DataMember]
        public string LOCK_SEQUENCE { get; set; }
        [DataMember]
        public DateTime? PLAN_DATE { get; set; }
        /// <summary>
        /// RESOURCE_TYPE, STAGE_ID and USER_ID are required ints that read as 0 when absent.
        /// </summary>
        [DataMember]
        public int RESOURCE_TYPE { get; set; }
        [DataMember]
        public string SEQUENCE { get; set; }
        [DataMember]
        public int STAGE_ID { get; set; }
        [DataMember]
        public int USER_ID { get; set; }
    }
}
