/*
 * Bundles one checklist rule: its header, detail conditions, filters and an optional process id.
 */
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
        public List<ChecklistRuleDetails> checklistRuleDetails { get; set; }
        [DataMember]
        public List<ChecklistRuleFilter> checklistRuleFilter { get; set; }
        /// <summary>
        /// Members serialize in ordinal name order, so PROCESS_ID comes before these
        /// lowercase-named lists and the header.
        /// </summary>
        [DataMember]
        public ChecklistRuleHeader checklistRuleHeader { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
