/*
 * Serializable mapping of a source property to a destination property under one operation, with
 * its value pairs nested in wrenchXchangePropertyMappingValues.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Wrench Xchange Property Mapping record (WrenchXchange).
    /// </summary>
    [DataContract]
    public class WrenchXchangePropertyMapping
    {
        [DataMember]
        public int? DESTINATION_PROPERTY_ID { get; set; }
        [DataMember]
        public int? DESTINATION_PROPERTY_TYPE { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        /// <summary>
        /// Only PROPERTY_MAP_ID and OPERATION_ID are non-nullable and read 0 when absent; every
        /// source and destination id and type may be null.
        /// </summary>
        [DataMember]
        public int PROPERTY_MAP_ID { get; set; }
        [DataMember]
        public int? SOURCE_PROPERTY_ID { get; set; }
        [DataMember]
        public int? SOURCE_PROPERTY_TYPE { get; set; }
        [DataMember]
        public int? SOURCE_SYSTEM_ID { get; set; }
        /// <summary>
        /// Each nested value carries its own OPERATION_ID; nothing here ties it to this mapping's
        /// one.
        /// </summary>
        [DataMember]
        public List<WrenchXchangePropertyMappingValue> wrenchXchangePropertyMappingValues { get; set; }
    }
}
