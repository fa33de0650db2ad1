using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Rule record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistRule
    {
        [DataMember]
        public List<ChecklistRuleDetail> checklistRuleDetails { get; set; }
        [DataMember]
        public List<ChecklistRuleChecklistRuleFilterItem> checklistRuleFilter { get; set; }
        [DataMember]
        public ChecklistRuleChecklistRuleHeader checklistRuleHeader { get; set; }
    }
}
