/*
 * Data contract for a vendor register entry: id, name, URL, template, remarks and operation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Vendor Register Index record (VendorManagement).
    /// </summary>
    [DataContract]
    public class VendorRegisterIndex
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string REGISTER_NAME { get; set; }
        [DataMember]
        public string REGISTER_URL { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
        [DataMember]
        public int TEMPLATE_ID { get; set; }
        /// <summary>
        /// Same name and type as VendorRegistrationHeader.VENDOR_REGISTER_INDEX_ID; non-nullable,
        /// so it reads 0 when omitted.
        /// </summary>
        [DataMember]
        public int VENDOR_REGISTER_INDEX_ID { get; set; }
    }
}
