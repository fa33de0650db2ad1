/*
 * Identifies a triggering object by type and id, with an optional process id and an event time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Auto Closure Detail record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistAutoClosureDetail
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public int TRIGGER_OBJECT_ID { get; set; }
        [DataMember]
        public int TRIGGER_OBJECT_TYPE { get; set; }
        /// <summary>
        /// A DateTime here, while ChecklistRuleHeader uses an int for a member of the same name.
        /// </summary>
        [DataMember]
        public DateTime? VALIDATE_EVENT { get; set; }
    }
}
