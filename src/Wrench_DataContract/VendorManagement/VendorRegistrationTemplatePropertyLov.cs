/*
 * Data contract for one list value picked for a registration template property.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Vendor Registration Template Property Lov record (VendorManagement).
    /// </summary>
    [DataContract]
    public class VendorRegistrationTemplatePropertyLov
    {
        /// <summary>
        /// Not nullable here, unlike LOV_ID in VendorPrequalificationPropertyLOV.
        /// </summary>
        [DataMember]
        public int LOV_ID { get; set; }
        [DataMember]
        public string LOV_VALUE { get; set; }
        [DataMember]
        public int PROPERTY_ID { get; set; }
    }
}
