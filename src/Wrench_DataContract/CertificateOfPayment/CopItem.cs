/*
 * Carries one COP line: optional links through COMMITMENT_BOQ_ID and JMS_ITEM_ID, a serial number,
 * and opening and current quantities.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CertificateOfPayment
{
    /// <summary>
    /// Cop Item record (CertificateOfPayment).
    /// </summary>
    [DataContract]
    public class CopItem
    {
        [DataMember]
        public int? COMMITMENT_BOQ_ID { get; set; }
        [DataMember]
        public int? COP_ITEM_ID { get; set; }
        [DataMember]
        public int? ITEM_SLNO { get; set; }
        [DataMember]
        public int? JMS_ITEM_ID { get; set; }
        /// <summary>
        /// Both quantities are nullable decimals, so 0 and no value stay distinct.
        /// </summary>
        [DataMember]
        public decimal? OPENING_QUANTITY { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public decimal? QUANTITY { get; set; }
    }
}
