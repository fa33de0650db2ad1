/*
 * One entry of Part.PartSourceVendorDetails, naming a vendor by VENDOR_ID with an integer PRIORITY
 * and free-text REMARKS.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part Source Vendor Details record (Part).
    /// </summary>
    [DataContract]
    public class PartSourceVendorDetails
    {
        [DataMember]
        public int PART_VENDOR_ID { get; set; }
        [DataMember]
        public int VENDOR_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        /// <summary>
        /// Non-nullable like the ids, so an entry sent without it gets priority 0.
        /// </summary>
        [DataMember]
        public int PRIORITY { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
    }
}
