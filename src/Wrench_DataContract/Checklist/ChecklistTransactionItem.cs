using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Transaction Item record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistTransactionItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public List<ChecklistTransactionDetail> checklistTransactionDetails { get; set; }
        [DataMember]
        public ChecklistTransactionHeader checklistTransactionHeader { get; set; }
    }
}
