/*
 * Links one attachment object, chosen by OBJECT_ID and OBJECT_TYPE, to an invoice, with remarks.
 * It has no file name or URL of its own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Invoice Attachment record (Cost).
    /// </summary>
    [DataContract]
    public class InvoiceAttachment
    {
        [DataMember]
        public string INVOICE_ATTACHMENTS_REMARKS { get; set; }
        [DataMember]
        public int? INVOICE_ATTACHMENT_ID { get; set; }
        [DataMember]
        public int? INVOICE_ID { get; set; }
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        /// <summary>
        /// Nullable here, so a missing value reads as null rather than 0.
        /// </summary>
        [DataMember]
        public int? OPERATION_ID { get; set; }
    }
}
