/*
 * Data contract for a full vendor registration: guest credentials, a header, attachments and
 * filled-in template properties. Each part deserializes independently and is null when the sender
 * omits it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Vendor Registration record (VendorManagement).
    /// </summary>
    [DataContract]
    public class VendorRegistration
    {
        [DataMember]
        public GuestAuthentication vendorAuthentication { get; set; }
        [DataMember]
        public List<VendorRegistrationAttachement> vendorRegistrationAttachement { get; set; }
        [DataMember]
        public VendorRegistrationHeader vendorRegistrationHeader { get; set; }
        [DataMember]
        public List<VendorRegistrationTemplateProperty> vendorRegistrationTemplateProperty { get; set; }
    }
}
