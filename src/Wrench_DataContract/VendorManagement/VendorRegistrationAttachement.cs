/*
 * Data contract for a file attached to a vendor registration.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Vendor Registration Attachement record (VendorManagement).
    /// </summary>
    [DataContract]
    public class VendorRegistrationAttachement
    {
        /// <summary>
        /// Spelled ATTACHMENT_DESC, unlike ATTACHEMENT_DESC in VendorPrequalificationAttachment.
        /// </summary>
        [DataMember]
        public string ATTACHMENT_DESC { get; set; }
        [DataMember]
        public int? FILE_ID { get; set; }
        [DataMember]
        public string FILE_NAME { get; set; }
        [DataMember]
        public string FILE_URL { get; set; }
        /// <summary>
        /// Not nullable here, unlike in VendorPrequalificationAttachment, so an omitted value reads
        /// 0.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
