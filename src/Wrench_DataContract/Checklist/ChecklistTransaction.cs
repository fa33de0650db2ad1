/*
 * Bundles one checklist transaction: a header, its detail lines, trigger attachments and an
 * optional process id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Transaction record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistTransaction
    {
        [DataMember]
        public List<ChecklistTransactionDetail> checklistTransactionDetails { get; set; }
        [DataMember]
        public ChecklistTransactionHeader checklistTransactionHeader { get; set; }
        [DataMember]
        public List<ChecklistTriggerAttachment> checklistTriggerAttachments { get; set; }
        /// <summary>
        /// Nullable, so a transaction may be sent with no process id; it is written before the
        /// lowercase-named members.
        /// </summary>
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
