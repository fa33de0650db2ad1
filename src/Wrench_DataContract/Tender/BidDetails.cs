/*
 * Carries one bid line against a bill-of-quantities item as a serializable data contract: the
 * price and tax figures, the offered make and model, and an optional nested list of rate
 * split-ups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Bid Details record (Tender).
    /// </summary>
    [DataContract]
    public class BidDetails
    {
        /// <summary>
        /// Decimal amounts are nullable, so a line sent without a figure arrives as null rather
        /// than 0.
        /// </summary>
        [DataMember]
        public decimal? AMOUNT { get; set; }
        [DataMember]
        public int? BOQ_ITEM_ID { get; set; }
        [DataMember]
        public string MAKE { get; set; }
        [DataMember]
        public string MODEL { get; set; }
        [DataMember]
        public decimal? RATE { get; set; }
        [DataMember]
        public DateTime? SUBMITTED_ON { get; set; }
        [DataMember]
        public decimal? TAX_AMOUNT { get; set; }
        [DataMember]
        public decimal? TAX_PERCENTAGE { get; set; }
        /// <summary>
        /// Not initialized here, so it stays null unless the sender supplies a list.
        /// </summary>
        [DataMember]
        public List<BidSplitUpDetails> bidsplitupdetails { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
