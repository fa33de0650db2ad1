/*
 * Carries one other-payment line by payment head, with an amount and a percentage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CertificateOfPayment
{
    /// <summary>
    /// Cop Other Payment Item record (CertificateOfPayment).
    /// </summary>
    [DataContract]
    public class CopOtherPaymentItem
    {
        /// <summary>
        /// AMOUNT and PERCENTAGE are strings, so the contract does no numeric check, and any text,
        /// empty or null arrives as sent.
        /// </summary>
        [DataMember]
        public string AMOUNT { get; set; }
        [DataMember]
        public int? COP_OTHER_PAYMENT_ITEM_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int PAYMENT_HEAD_ID { get; set; }
        [DataMember]
        public string PERCENTAGE { get; set; }
    }
}
