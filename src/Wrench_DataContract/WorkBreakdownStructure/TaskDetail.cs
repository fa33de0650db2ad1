/*
 * Serializable record pairing an OPERATION_ID with an optional TASK_ID; Tasks carries one as its
 * taskDetail member.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WorkBreakdownStructure
{
    /// <summary>
    /// Task Detail record (WorkBreakdownStructure).
    /// </summary>
    [DataContract]
    public class TaskDetail
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        /// <summary>
        /// Nullable, so it can be null, while OPERATION_ID reads 0 when absent.
        /// </summary>
        [DataMember]
        public int? TASK_ID { get; set; }
    }
}
