/*
 * Holds the subject and message text of a tender mail along with its tender id; unlike most
 * records here, it has no OPERATION_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Tender Mail record (Tender).
    /// </summary>
    [DataContract]
    public class TenderMail
    {
        [DataMember]
        public string MESSAGE { get; set; }
        [DataMember]
        public string SUBJECT { get; set; }
        [DataMember]
        public int? TENDER_ID { get; set; }
    }
}
