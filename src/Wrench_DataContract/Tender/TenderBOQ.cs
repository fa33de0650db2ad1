/*
 * Links a bill-of-quantities item to a tender under its own TENDER_BOQ_ID; Tender carries a list
 * of these in tenderBOQ.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Tender BOQ record (Tender).
    /// </summary>
    [DataContract]
    public class TenderBOQ
    {
        [DataMember]
        public int? BOQ_ITEM_ID { get; set; }
        /// <summary>
        /// Plain int, so it is 0 when not supplied.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? TENDER_BOQ_ID { get; set; }
        [DataMember]
        public int? TENDER_ID { get; set; }
    }
}
