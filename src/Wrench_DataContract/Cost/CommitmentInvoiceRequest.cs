/*
 * Sends a list of CommitmentInvoice entries with a Token string and one nullable BULK_OPERATION_ID
 * for the whole list. The list's wire name is Invoice, in the singular.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Request body for Commitment Invoice (Cost).
    /// </summary>
    [DataContract]
    public class CommitmentInvoiceRequest
    {
        [DataMember]
        public int? BULK_OPERATION_ID { get; set; }
        [DataMember]
        public List<CommitmentInvoice> Invoice { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
