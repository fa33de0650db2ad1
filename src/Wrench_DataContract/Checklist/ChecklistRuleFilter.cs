/*
 * Links a checklist item to a rule, with an optional INHERITED_FROM_ITEM_ID and an optional
 * process id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Rule Filter record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistRuleFilter
    {
        [DataMember]
        public int? CHECKLIST_ITEM_ID { get; set; }
        [DataMember]
        public int? INHERITED_FROM_ITEM_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        /// <summary>
        /// RULE_DETAIL_FILTER_ID and OPERATION_ID are non-nullable ints, so both read as 0 when
        /// omitted.
        /// </summary>
        [DataMember]
        public int RULE_DETAIL_FILTER_ID { get; set; }
        [DataMember]
        public int? RULE_ID { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
