/*
 * Bundles one PaymentTermDetail and one PaymentTermDistributionHeader under a nullable PROCESS_ID.
 * The detail here is a single object, not a list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Payment Term record (Cost).
    /// </summary>
    [DataContract]
    public class PaymentTerm
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public PaymentTermDetail paymentTermDetail { get; set; }
        [DataMember]
        public PaymentTermDistributionHeader paymentTermDistributionHeader { get; set; }
    }
}
