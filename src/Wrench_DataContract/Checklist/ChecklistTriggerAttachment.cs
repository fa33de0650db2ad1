/*
 * Describes one file attached to a checklist trigger, giving the file's name and URL as plain
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Trigger Attachment record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistTriggerAttachment
    {
        /// <summary>
        /// The item and trigger ids are plain ints here, unlike the nullable ids in the transaction
        /// records, so an absent one deserializes as 0.
        /// </summary>
        [DataMember]
        public int CHECKLIST_ITEM_ID { get; set; }
        [DataMember]
        public int CHECKLIST_TRIGGER_ID { get; set; }
        [DataMember]
        public int? FILE_ID { get; set; }
        [DataMember]
        public string FILE_NAME { get; set; }
        [DataMember]
        public string FILE_URL { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? TRIGGER_ATTACHMENTS_ID { get; set; }
    }
}
