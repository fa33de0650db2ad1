/*
 * Serializable row of the specialisationAreas list in Specialisation, holding a nullable
 * ORD_AREA_ID and an OPERATION_ID that defaults to 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Projects
{
    /// <summary>
    /// Specialisation Area record (Projects).
    /// </summary>
    [DataContract]
    public class SpecialisationArea
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? ORD_AREA_ID { get; set; }
    }
}
