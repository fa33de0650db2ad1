/*
 * Records one vendor entry of a tender with a TENDER_VENDOR_ID and an ORIGIN_ID; Tender holds a
 * list of these in tenderVendor, and only OPERATION_ID is a plain int.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Tender Vendor record (Tender).
    /// </summary>
    [DataContract]
    public class TenderVendor
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? ORIGIN_ID { get; set; }
        [DataMember]
        public int? TENDER_ID { get; set; }
        [DataMember]
        public int? TENDER_VENDOR_ID { get; set; }
    }
}
