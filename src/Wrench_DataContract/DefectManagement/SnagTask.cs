/*
 * Links a nullable TASK_ID to a plain int OPERATION_ID, which deserializes as 0 when the message
 * leaves it out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Snag Task record (DefectManagement).
    /// </summary>
    [DataContract]
    public class SnagTask
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? TASK_ID { get; set; }
    }
}
