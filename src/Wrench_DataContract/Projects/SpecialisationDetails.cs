/*
 * Single details record of a Specialisation, carrying ORDER_ID, ORDER_SPECIALISATION_ID and
 * SPECIALISATION_ID, all nullable. Only OPERATION_ID is a plain int, so it reads 0 when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Projects
{
    /// <summary>
    /// Specialisation Details record (Projects).
    /// </summary>
    [DataContract]
    public class SpecialisationDetails
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public int? ORDER_SPECIALISATION_ID { get; set; }
        [DataMember]
        public int? SPECIALISATION_ID { get; set; }
    }
}
