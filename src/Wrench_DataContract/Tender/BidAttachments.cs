/*
 * Serializable row of Bid.bidAttachments naming a file by FILE_NAME, FILE_URL and DESCRIPTION,
 * with a nullable BID_ATTACHMENT_ID and FILE_ID. OPERATION_ID is the only plain int and reads 0
 * when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Bid Attachments record (Tender).
    /// </summary>
    [DataContract]
    public class BidAttachments
    {
        [DataMember]
        public int? BID_ATTACHMENT_ID { get; set; }
        [DataMember]
        public string DESCRIPTION { get; set; }
        [DataMember]
        public int? FILE_ID { get; set; }
        [DataMember]
        public string FILE_NAME { get; set; }
        [DataMember]
        public string FILE_URL { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
