/*
 * Tags a tender with one specialisation id; Tender holds these in tenderSpecialisation, and only
 * OPERATION_ID is non-nullable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Tender Specialisation record (Tender).
    /// </summary>
    [DataContract]
    public class TenderSpecialisation
    {
        [DataMember]
        public int? SPECIALISATION_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? TENDER_ID { get; set; }
    }
}
