/*
 * Sends a list of PaymentTerm entries with a Token string and one nullable BULK_OPERATION_ID, set
 * once for the whole list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Request body for Payment Terms (Cost).
    /// </summary>
    [DataContract]
    public class PaymentTermsRequest
    {
        [DataMember]
        public int? BULK_OPERATION_ID { get; set; }
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<PaymentTerm> paymentTerms { get; set; }
    }
}
