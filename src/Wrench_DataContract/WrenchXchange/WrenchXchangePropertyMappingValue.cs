/*
 * Serializable pair of a source value and a destination value, each given both plainly and as an
 * _INTERNAL string, held in a WrenchXchangePropertyMapping's list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Wrench Xchange Property Mapping Value record (WrenchXchange).
    /// </summary>
    [DataContract]
    public class WrenchXchangePropertyMappingValue
    {
        [DataMember]
        public string DESTINATION_VALUE { get; set; }
        [DataMember]
        public string DESTINATION_VALUE_INTERNAL { get; set; }
        /// <summary>
        /// MAP_DTL_ID and OPERATION_ID are plain ints and read 0 when absent, while the four value
        /// strings stay null.
        /// </summary>
        [DataMember]
        public int MAP_DTL_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string SOURCE_VALUE { get; set; }
        [DataMember]
        public string SOURCE_VALUE_INTERNAL { get; set; }
    }
}
