/*
 * Carries a checklist's id, header and footer text, recurring type and operation id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Header record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistHeader
    {
        [DataMember]
        public string CHECKLIST_FOOTER { get; set; }
        [DataMember]
        public string CHECKLIST_HEADER { get; set; }
        /// <summary>
        /// All three integers are nullable, so each may be omitted and arrives as null.
        /// </summary>
        [DataMember]
        public int? CHECKLIST_ID { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int? RECURRING_TYPE { get; set; }
    }
}
