/*
 * Serializable bid aggregate of one BidHeader with lists of BidDetails and BidAttachments rows
 * under a plain-int PROCESS_ID. PROCESS_ID reads 0 rather than null when a message omits it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Bid record (Tender).
    /// </summary>
    [DataContract]
    public class Bid
    {
        [DataMember]
        public int PROCESS_ID { get; set; }
        [DataMember]
        public List<BidAttachments> bidAttachments { get; set; }
        [DataMember]
        public List<BidDetails> bidDetails { get; set; }
        [DataMember]
        public BidHeader bidHeader { get; set; }
    }
}
