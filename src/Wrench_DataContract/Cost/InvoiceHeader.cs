/*
 * Holds one invoice against a commitment: amounts, conversion rate, dates, reference, description,
 * payment status and payment term. Its CONVERSION_RATE is a decimal, whereas Commitment sends it
 * as text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Invoice Header record (Cost).
    /// </summary>
    [DataContract]
    public class InvoiceHeader
    {
        /// <summary>
        /// Declared first, but with no Order set the serializer places it by ordinal name, after
        /// INVOICE_DESC and before INVOICE_REF_NO. XML senders must follow that order, not the
        /// declaration order.
        /// </summary>
        [DataMember]
        public int? INVOICE_ID { get; set; }
        [DataMember]
        public int? COMMITMENT_ID { get; set; }
        [DataMember]
        public decimal? CONVERSION_RATE { get; set; }
        [DataMember]
        public DateTime? EXPECTED_PAYMENT_DATE { get; set; }
        [DataMember]
        public decimal? INVOICE_AMOUNT { get; set; }
        [DataMember]
        public DateTime? INVOICE_DATE { get; set; }
        [DataMember]
        public string INVOICE_DESC { get; set; }
        [DataMember]
        public string INVOICE_REF_NO { get; set; }
        [DataMember]
        public decimal? PAID_AMOUNT { get; set; }
        [DataMember]
        public int? PAYMENT_STATUS { get; set; }
        [DataMember]
        public int? PAYMENT_TERM_ID { get; set; }
    }
}
