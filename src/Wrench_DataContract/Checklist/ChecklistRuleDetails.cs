/*
 * Describes one condition line of a checklist rule: a property by id, type and value, an operator,
 * up to three condition strings and a key-value list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Rule Details record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistRuleDetails
    {
        [DataMember]
        public string CONDITION1 { get; set; }
        [DataMember]
        public string CONDITION2 { get; set; }
        [DataMember]
        public string CONDITION3 { get; set; }
        /// <summary>
        /// OPERATION_ID is the only non-nullable member and reads as 0 when missing.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? OPERATOR { get; set; }
        [DataMember]
        public int? PROPERTY_ID { get; set; }
        /// <summary>
        /// A missing list deserializes as null, not as an empty list.
        /// </summary>
        [DataMember]
        public List<string> PROPERTY_KEY_VALUE { get; set; }
        [DataMember]
        public int? PROPERTY_TYPE { get; set; }
        [DataMember]
        public string PROPERTY_VALUE { get; set; }
        [DataMember]
        public int? RULE_DETAIL_ID { get; set; }
        [DataMember]
        public int? RULE_ID { get; set; }
        [DataMember]
        public int? SL_NO { get; set; }
    }
}
