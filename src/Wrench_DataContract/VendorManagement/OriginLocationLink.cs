/*
 * Data contract pairing a location id with an operation id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Origin Location Link record (VendorManagement).
    /// </summary>
    [DataContract]
    public class OriginLocationLink
    {
        /// <summary>
        /// Both members are non-nullable ints and read 0 when omitted.
        /// </summary>
        [DataMember]
        public int LOCATION_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
