/*
 * Holds the header of a checklist rule: its checklist, object type, name, text, rule type,
 * recurring type, validate event and links to related and linked rules.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Rule Header record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistRuleHeader
    {
        /// <summary>
        /// With no Order set, the serializer writes CHECKLIST_ID first and RULE_ID sixth by ordinal
        /// name, so the source order here does not affect the wire order.
        /// </summary>
        [DataMember]
        public int? RULE_ID { get; set; }
        [DataMember]
        public int? CHECKLIST_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public int? RECURRING_TYPE { get; set; }
        [DataMember]
        public int? RELATED_RULE_ID { get; set; }
        [DataMember]
        public string RULE_NAME { get; set; }
        [DataMember]
        public string RULE_TEXT { get; set; }
        [DataMember]
        public int? RULE_TYPE { get; set; }
        [DataMember]
        public int? VALIDATE_EVENT { get; set; }
        [DataMember]
        public int? LINKED_ACT_RULE_ID { get; set; }
    }
}
