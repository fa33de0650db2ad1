using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Vendor Registration Attachement Item record (VendorManagement).
    /// </summary>
    [DataContract]
    public class VendorRegistrationAttachementItem
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
