using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Bid Attachment record (Tender).
    /// </summary>
    [DataContract]
    public class BidAttachment
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
