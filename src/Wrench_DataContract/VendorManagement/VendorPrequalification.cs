/*
 * Data contract for one vendor's prequalification submission: a single detail row with its
 * attachment and property lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Vendor Prequalification record (VendorManagement).
    /// </summary>
    [DataContract]
    public class VendorPrequalification
    {
        [DataMember]
        public List<VendorPrequalificationAttachment> vendorPrequalificationAttachments { get; set; }
        /// <summary>
        /// One detail object, where ProcessPrequalification and VendorPrequalificationInfo carry a
        /// list of them.
        /// </summary>
        [DataMember]
        public VendorPrequalificationDetail vendorPrequalificationDetail { get; set; }
        [DataMember]
        public List<VendorManagement.VendorPrequalificationProperty> vendorPrequalificationProperties { get; set; }
    }
}
