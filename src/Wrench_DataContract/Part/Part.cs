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
        public List<PartDocument> PartDocuments { get; set; }
        [DataMember]
        public PartPartInfo PartInfo { get; set; }
        [DataMember]
        public List<PartOrder> PartOrders { get; set; }
        [DataMember]
        public List<PartPlant> PartPlant { get; set; }
        [DataMember]
        public List<PartRelatedItem> PartRelatedItems { get; set; }
        [DataMember]
        public List<PartSourceVendorDetail> PartSourceVendorDetails { get; set; }
        [DataMember]
        public List<PartUOMConvFactorItem> PartUOMConvFactor { get; set; }
    }
}
