using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Rule Detail record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistRuleDetail
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public List<ChecklistRuleDetailPROPERTY_KEY_VALUEItem> PROPERTY_KEY_VALUE { get; set; }
        [DataMember]
        public int RULE_DETAIL_ID { get; set; }
        [DataMember]
        public int RULE_ID { get; set; }
    }
}
