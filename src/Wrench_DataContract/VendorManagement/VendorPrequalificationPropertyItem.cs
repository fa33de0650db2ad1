using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Vendor Prequalification Property Item record (VendorManagement).
    /// </summary>
    [DataContract]
    public class VendorPrequalificationPropertyItem
    {
        [DataMember]
        public int? PREQUALIFICATION_DTL_ID { get; set; }
        [DataMember]
        public string SCORE { get; set; }
    }
}
