/*
 * Has the same shape as the resource group pool, but names a single optional user instead of a
 * group code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Geno DOCResource Pool record (Genealogy).
    /// </summary>
    [DataContract]
    public class GenoDOCResourcePool
    {
        [DataMember]
        public string DURATION { get; set; }
        [DataMember]
        public int? FLTR_WF_RES { get; set; }
        /// <summary>
        /// Nullable, so a record without a user deserializes as null, not 0.
        /// </summary>
        [DataMember]
        public int? USER_ID { get; set; }
        [DataMember]
        public int? USER_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
