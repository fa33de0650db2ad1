using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Bid Detail record (Tender).
    /// </summary>
    [DataContract]
    public class BidDetail
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
