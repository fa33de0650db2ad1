using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Rule Filter Item record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistRuleFilterItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
