/*
 * Carries remarks for one checklist trigger, with an optional process id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Closure Detail record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistClosureDetail
    {
        [DataMember]
        public string CHECKLIST_REMARKS { get; set; }
        /// <summary>
        /// Non-nullable, so a missing trigger id reads as 0.
        /// </summary>
        [DataMember]
        public int CHECKLIST_TRIGGER_ID { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
