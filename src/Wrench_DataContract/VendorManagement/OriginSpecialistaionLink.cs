/*
 * Data contract pairing a specialisation id with an operation id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.VendorManagement
{
    /// <summary>
    /// Origin Specialistaion Link record (VendorManagement).
    /// </summary>
    [DataContract]
    public class OriginSpecialistaionLink
    {
        /// <summary>
        /// Non-nullable, so it reads 0 when the sender leaves it out.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int SPECIALISATION_ID { get; set; }
    }
}
