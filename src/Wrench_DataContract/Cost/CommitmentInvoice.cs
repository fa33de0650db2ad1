/*
 * Bundles one InvoiceHeader with its InvoiceAttachment list under a nullable PROCESS_ID.
 * CommitmentInvoiceRequest lists these entries under the member name Invoice.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Commitment Invoice record (Cost).
    /// </summary>
    [DataContract]
    public class CommitmentInvoice
    {
        [DataMember]
        public List<InvoiceAttachment> invoiceAttachments { get; set; }
        [DataMember]
        public InvoiceHeader invoiceHeader { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
