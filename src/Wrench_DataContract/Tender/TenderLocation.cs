/*
 * Attaches one location id to a tender; Tender holds these in tenderLocation, and both ids are
 * nullable while OPERATION_ID is not.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Tender
{
    /// <summary>
    /// Tender Location record (Tender).
    /// </summary>
    [DataContract]
    public class TenderLocation
    {
        [DataMember]
        public int? LOCATION_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? TENDER_ID { get; set; }
    }
}
