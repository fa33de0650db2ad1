/*
 * One custom property entry, made of a CHAR_FIELD and CHAR_VALUE string pair plus an LOV_ID. Part
 * uses it directly, and PartPlant reuses it in PartPlantCustomPropertyDetails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part Custom Property Details record (Part).
    /// </summary>
    [DataContract]
    public class PartCustomPropertyDetails
    {
        [DataMember]
        public string CHAR_FIELD { get; set; }
        [DataMember]
        public string CHAR_VALUE { get; set; }
        [DataMember]
        public int LOV_ID { get; set; }
    }
}
