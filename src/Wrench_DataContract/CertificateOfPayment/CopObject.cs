/*
 * Pairs an object, given by nullable id and type, with the amount being certified against it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CertificateOfPayment
{
    /// <summary>
    /// Cop Object record (CertificateOfPayment).
    /// </summary>
    [DataContract]
    public class CopObject
    {
        /// <summary>
        /// Decimal, so amounts keep exact base-10 digits; null means no amount was sent.
        /// </summary>
        [DataMember]
        public decimal? CERTIFYING_AMOUNT { get; set; }
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
