/*
 * Holds the header of a COP: claimed and certified amounts, links to order, commitment and
 * currency, status, rejection remarks and audit stamps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CertificateOfPayment
{
    /// <summary>
    /// Cop Details record (CertificateOfPayment).
    /// </summary>
    [DataContract]
    public class COPDetails
    {
        [DataMember]
        public decimal? CERTIFICATION_AMOUNT { get; set; }
        [DataMember]
        public DateTime? CERTIFIED_ON { get; set; }
        [DataMember]
        public decimal? CLAIMED_AMOUNT { get; set; }
        [DataMember]
        public int? COMMITMENT_ID { get; set; }
        /// <summary>
        /// Nullable, so a message may carry these details without any COP_ID.
        /// </summary>
        [DataMember]
        public int? COP_ID { get; set; }
        [DataMember]
        public string COP_REF_NO { get; set; }
        [DataMember]
        public int? CURRENCY_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public string REJECT_REMARKS { get; set; }
        /// <summary>
        /// Status and the four audit members below are non-nullable: a missing COP_STATUS or
        /// CREATED_BY reads as 0, and a missing CREATED_ON or LAST_EDITED_ON reads as
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public int COP_STATUS { get; set; }
        [DataMember]
        public int CREATED_BY { get; set; }
        [DataMember]
        public DateTime CREATED_ON { get; set; }
        [DataMember]
        public int LAST_EDITED_BY { get; set; }
        [DataMember]
        public DateTime LAST_EDITED_ON { get; set; }
    }
}
