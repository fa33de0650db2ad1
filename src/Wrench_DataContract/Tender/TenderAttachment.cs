/*
 * Records one file attached to a tender: its description, name and URL, with nullable category,
 * source, file and document ids. Every member here can be left out of a payload and arrives as
 * null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Tender Attachment record (Tender).
    /// </summary>
    [DataContract]
    public class TenderAttachment
    {
        [DataMember]
        public string ATTACHMENT_DESCRIPTION { get; set; }
        [DataMember]
        public int? CATEGORY { get; set; }
        [DataMember]
        public int? FILE_ID { get; set; }
        [DataMember]
        public string FILE_NAME { get; set; }
        [DataMember]
        public string FILE_URL { get; set; }
        [DataMember]
        public int? IDOC_ID { get; set; }
        /// <summary>
        /// Nullable here, unlike most records in this namespace, where OPERATION_ID is a plain int.
        /// </summary>
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int? SOURCE { get; set; }
        [DataMember]
        public int? TENDER_ATTACHMENT_ID { get; set; }
        [DataMember]
        public int? TENDER_ID { get; set; }
    }
}
