/*
 * Bundles a CustomPropertyHeader, a list of detail rows typed from the DefectManagement namespace,
 * and an optional PROCESS_ID into one data contract payload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CustomProperties
{
    /// <summary>
    /// Custom Property record (CustomProperties).
    /// </summary>
    [DataContract]
    public class CustomProperty
    {
        /// <summary>
        /// Not initialized here, so this list is null when no details are set.
        /// </summary>
        [DataMember]
        public List<Wrench_DataContract.DefectManagement.CustomPropertyDetails> CustomPropertyDetails { get; set; }
        [DataMember]
        public CustomPropertyHeader CustomPropertyHeader { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
