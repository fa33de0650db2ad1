/*
 * Bundles one part for a request. PartInfo holds its single main record, and the list members hold
 * child records of the other Part types; each of those except PartCustomPropertyDetails carries
 * its own OPERATION_ID. PartRequests sends a list of these.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part record (Part).
    /// </summary>
    [DataContract]
    public class Part
    {
        [DataMember]
        public int PART_ID { get; set; }
        [DataMember]
        public List<PartCustomPropertyDetails> PartCustomPropertyDetails { get; set; }
        [DataMember]
        public List<PartDocuments> PartDocuments { get; set; }
        [DataMember]
        public PartInfo PartInfo { get; set; }
        [DataMember]
        public List<PartOrders> PartOrders { get; set; }
        [DataMember]
        public List<PartPlant> PartPlant { get; set; }
        [DataMember]
        public List<PartRelatedItems> PartRelatedItems { get; set; }
        [DataMember]
        public List<PartSourceVendorDetails> PartSourceVendorDetails { get; set; }
        [DataMember]
        public List<PartUOMConvFactor> PartUOMConvFactor { get; set; }
        /// <summary>
        /// Nullable, so a part can be sent with no process id.
        /// </summary>
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
