using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist record (Checklist).
    /// </summary>
    [DataContract]
    public class Checklist
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public ChecklistHeader checklistHeader { get; set; }
        [DataMember]
        public List<ChecklistItemDetail> checklistItemDetails { get; set; }
    }
}
