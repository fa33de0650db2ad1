using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WorkBreakdownStructure
{
    /// <summary>
    /// Response for WBSBulk Operation Log (WorkBreakdownStructure).
    /// </summary>
    [DataContract]
    public class WBSBulkOperationLogResponse
    {
        [DataMember]
        public int BulkOperationId { get; set; }
    }
}
