/*
 * Data contract wrapping one VendorRegistrationHeader; RejectVendorRegistration has the same
 * shape.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Certify Vendor Registration record (VendorManagement).
    /// </summary>
    [DataContract]
    public class CertifyVendorRegistration
    {
        /// <summary>
        /// Null if the sender omits the header.
        /// </summary>
        [DataMember]
        public VendorRegistrationHeader vendorRegistrationHeader { get; set; }
    }
}
