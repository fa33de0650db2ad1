/*
 * One entry of Part.PartPlant. COMPANY_ID, ERP_STATUS and PLANT_ID are non-nullable, while
 * OPERATION_ID and PART_PLANT_ID may be null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part Plant record (Part).
    /// </summary>
    [DataContract]
    public class PartPlant
    {
        [DataMember]
        public int COMPANY_ID { get; set; }
        [DataMember]
        public int ERP_STATUS { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int? PART_PLANT_ID { get; set; }
        [DataMember]
        public int PLANT_ID { get; set; }
        /// <summary>
        /// Reuses PartCustomPropertyDetails, the same type that Part holds its own custom
        /// properties in.
        /// </summary>
        [DataMember]
        public List<PartCustomPropertyDetails> PartPlantCustomPropertyDetails { get; set; }
    }
}
