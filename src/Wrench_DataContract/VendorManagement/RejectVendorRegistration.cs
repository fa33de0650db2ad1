/*
 * Data contract wrapping one VendorRegistrationHeader, in the same shape as
 * CertifyVendorRegistration.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Reject Vendor Registration record (VendorManagement).
    /// </summary>
    [DataContract]
    public class RejectVendorRegistration
    {
        /// <summary>
        /// Null when the sender omits it.
        /// </summary>
        [DataMember]
        public VendorRegistrationHeader vendorRegistrationHeader { get; set; }
    }
}
