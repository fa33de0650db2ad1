/*
 * Data contract for one filled-in registration template property with its picked list values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Vendor Registration Template Property record (VendorManagement).
    /// </summary>
    [DataContract]
    public class VendorRegistrationTemplateProperty
    {
        /// <summary>
        /// Non-nullable; the nested list values also carry a PROPERTY_ID of their own.
        /// </summary>
        [DataMember]
        public int PROPERTY_ID { get; set; }
        [DataMember]
        public string PROPERTY_VALUE { get; set; }
        [DataMember]
        public List<VendorRegistrationTemplatePropertyLov> vendorRegistrationTemplatePropertyLov { get; set; }
    }
}
