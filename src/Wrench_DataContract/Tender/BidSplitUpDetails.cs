/*
 * Holds one rate split-up of a bid line, the kind of entry BidDetails lists in bidsplitupdetails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Bid Split Up Details record (Tender).
    /// </summary>
    [DataContract]
    public class BidSplitUpDetails
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        /// <summary>
        /// RATE and TAX_AMOUNT are int?, so this record holds whole numbers only for them, while
        /// TAX_PERCENTAGE is decimal?.
        /// </summary>
        [DataMember]
        public int? RATE { get; set; }
        [DataMember]
        public int? RATE_TYPE_ID { get; set; }
        [DataMember]
        public int? TAX_AMOUNT { get; set; }
        [DataMember]
        public decimal? TAX_PERCENTAGE { get; set; }
    }
}
