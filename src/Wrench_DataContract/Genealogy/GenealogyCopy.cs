/*
 * Holds a GENO_KEYS list together with a nullable PARENT_GENO_KEY and two nullable ints,
 * COPY_CHILD and DELETE_SOURCE, which stay null when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Genealogy Copy record (Genealogy).
    /// </summary>
    [DataContract]
    public class GenealogyCopy
    {
        [DataMember]
        public int? COPY_CHILD { get; set; }
        [DataMember]
        public int? DELETE_SOURCE { get; set; }
        [DataMember]
        public List<int> GENO_KEYS { get; set; }
        [DataMember]
        public int? PARENT_GENO_KEY { get; set; }
    }
}
