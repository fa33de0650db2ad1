/*
 * Data contract for one vendor's row in a prequalification: file, operation, status and vendor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Vendor Prequalification Detail record (VendorManagement).
    /// </summary>
    [DataContract]
    public class VendorPrequalificationDetail
    {
        [DataMember]
        public string FILE_NAME { get; set; }
        [DataMember]
        public string FILE_URL { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        /// <summary>
        /// Named like the PREQUALIFICATION_DTL_ID and STATUS members of the
        /// VENDOR_PREQUALIFICATION_DTL column enum; all members here are nullable.
        /// </summary>
        [DataMember]
        public int? PREQUALIFICATION_DTL_ID { get; set; }
        [DataMember]
        public int? STATUS { get; set; }
        [DataMember]
        public int? VENDOR_ID { get; set; }
    }
}
