/*
 * Identifies a bid by tender, tender internal revision number and origin; every id is nullable
 * except OPERATION_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Bid Header record (Tender).
    /// </summary>
    [DataContract]
    public class BidHeader
    {
        [DataMember]
        public int? BID_ID { get; set; }
        /// <summary>
        /// Non-nullable, so a payload without it yields 0.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? ORIGIN_ID { get; set; }
        [DataMember]
        public int? TENDER_ID { get; set; }
        [DataMember]
        public int? TENDER_INT_REV_NO { get; set; }
    }
}
