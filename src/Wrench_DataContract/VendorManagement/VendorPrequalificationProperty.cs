/*
 * Data contract for one answered template property of a prequalification row: value, extra info,
 * score and chosen list values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Vendor Prequalification Property record (VendorManagement).
    /// </summary>
    [DataContract]
    public class VendorPrequalificationProperty
    {
        /// <summary>
        /// Not nullable here, unlike OPERATION_ID in VendorPrequalificationDetail, so an omitted
        /// value reads 0.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        /// <summary>
        /// PROPERTY_ID, PROPERTY_VALUE and PROPERTY_INFO match members of the
        /// VENDOR_PREQUALIFICATION_PROPERTIES_HDR column enum.
        /// </summary>
        [DataMember]
        public int? PROPERTY_ID { get; set; }
        [DataMember]
        public string PROPERTY_INFO { get; set; }
        [DataMember]
        public string PROPERTY_VALUE { get; set; }
        /// <summary>
        /// Decimal, so fractional scores keep their exact base-10 value.
        /// </summary>
        [DataMember]
        public decimal? SCORE { get; set; }
        [DataMember]
        public List<VendorPrequalificationPropertyLOV> vendorPrequalificationPropertyLOVs { get; set; }
        [DataMember]
        public int? PREQUALIFICATION_DTL_ID { get; set; }
    }
}
