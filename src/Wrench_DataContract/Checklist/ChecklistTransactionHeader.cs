/*
 * Carries the header of a checklist transaction. Every member except OPERATION_ID is nullable, so
 * a null value marks something the sender left out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Transaction Header record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistTransactionHeader
    {
        [DataMember]
        public int? CHECKLIST_ASSIGN_ID { get; set; }
        [DataMember]
        public int? CHECKLIST_ID { get; set; }
        [DataMember]
        public string CHECKLIST_REMARKS { get; set; }
        [DataMember]
        public int? CHECKLIST_TRIGGER_ID { get; set; }
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        /// <summary>
        /// A plain int, so a missing OPERATION_ID arrives as 0, which looks the same as a 0 that
        /// was sent.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? RECURRING_TYPE { get; set; }
    }
}
