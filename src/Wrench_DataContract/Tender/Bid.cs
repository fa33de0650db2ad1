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
        public List<BidAttachment> bidAttachments { get; set; }
        [DataMember]
        public List<BidDetail> bidDetails { get; set; }
        [DataMember]
        public BidHeader bidHeader { get; set; }
    }
}
