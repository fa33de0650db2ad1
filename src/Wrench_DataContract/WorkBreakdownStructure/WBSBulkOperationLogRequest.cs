/*
 * Serializable request body reporting a bulk operation's progress: its ids, a message, a status
 * code and processed and total counts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WorkBreakdownStructure
{
    /// <summary>
    /// Request body for WBSBulk Operation Log (WorkBreakdownStructure).
    /// </summary>
    [DataContract]
    public class WBSBulkOperationLogRequest
    {
        [DataMember]
        public int BulkOperationId { get; set; }
        [DataMember]
        public int OperationId { get; set; }
        [DataMember]
        public string OperationMessage { get; set; }
        /// <summary>
        /// Sent as given together with TotalCount, e.g. 40 and 100 for 40 done out of 100; nothing
        /// here derives one from the other.
        /// </summary>
        [DataMember]
        public int ProcessedCount { get; set; }
        [DataMember]
        public int Status { get; set; }
        [DataMember]
        public int TotalCount { get; set; }
        [DataMember]
        public int WBSId { get; set; }
    }
}
