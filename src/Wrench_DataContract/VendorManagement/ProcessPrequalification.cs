/*
 * Data contract bundling one prequalification header with lists of its detail rows and property
 * rows. VendorPrequalificationInfo has the same shape without the properties.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Process Prequalification record (VendorManagement).
    /// </summary>
    [DataContract]
    public class ProcessPrequalification
    {
        [DataMember]
        public List<VendorPrequalificationDetail> vendorPrequalificationDetails { get; set; }
        [DataMember]
        public VendorPrequalificationHeader vendorPrequalificationHeader { get; set; }
        /// <summary>
        /// Singular member name, but it holds a list.
        /// </summary>
        [DataMember]
        public List<VendorPrequalificationProperty> vendorPrequalificationProperty { get; set; }
    }
}
