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
        [DataMember]
        public int RULE_ID { get; set; }
    }
}
