using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Rule Item record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistRuleItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public ChecklistRuleHeader checklistRuleHeader { get; set; }
    }
}
