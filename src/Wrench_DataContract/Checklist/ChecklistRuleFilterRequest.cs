using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Request body for Checklist Rule Filter (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistRuleFilterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<ChecklistRuleFilter> checklistRuleFilter { get; set; }
    }
}
