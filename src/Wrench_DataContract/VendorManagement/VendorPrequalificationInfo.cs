/*
 * Data contract bundling one prequalification header with its list of detail rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Vendor Prequalification Info record (VendorManagement).
    /// </summary>
    [DataContract]
    public class VendorPrequalificationInfo
    {
        /// <summary>
        /// Null, not empty, when omitted.
        /// </summary>
        [DataMember]
        public List<VendorPrequalificationDetail> vendorPrequalificationDetails { get; set; }
        [DataMember]
        public VendorPrequalificationHeader vendorPrequalificationHeader { get; set; }
    }
}
