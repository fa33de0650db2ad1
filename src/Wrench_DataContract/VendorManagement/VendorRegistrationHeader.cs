/*
 * Data contract for a vendor's registration header: organisation name, address lines, city,
 * country, contact numbers, email, file, remarks and the ids of the register index, registration
 * and operation. RejectVendorRegistration and CertifyVendorRegistration each wrap one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Vendor Registration Header record (VendorManagement).
    /// </summary>
    [DataContract]
    public class VendorRegistrationHeader
    {
        /// <summary>
        /// Every address and contact member is a plain string, with no format check during
        /// deserialization.
        /// </summary>
        [DataMember]
        public string ADDRESS_1 { get; set; }
        [DataMember]
        public string ADDRESS_2 { get; set; }
        [DataMember]
        public string ADDRESS_3 { get; set; }
        [DataMember]
        public string CITY { get; set; }
        [DataMember]
        public string COUNTRY { get; set; }
        [DataMember]
        public string EMAIL { get; set; }
        [DataMember]
        public string FAX { get; set; }
        [DataMember]
        public string FILE_NAME { get; set; }
        [DataMember]
        public string FILE_URL { get; set; }
        /// <summary>
        /// Nullable, as is VENDOR_REGISTRATION_ID, so omitted values stay null.
        /// </summary>
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public string ORGANISATION_NAME { get; set; }
        [DataMember]
        public string PHONE_1 { get; set; }
        [DataMember]
        public string PHONE_2 { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
        /// <summary>
        /// The one non-nullable id here: an omitted value reads 0, not null.
        /// </summary>
        [DataMember]
        public int VENDOR_REGISTER_INDEX_ID { get; set; }
        [DataMember]
        public int? VENDOR_REGISTRATION_ID { get; set; }
    }
}
