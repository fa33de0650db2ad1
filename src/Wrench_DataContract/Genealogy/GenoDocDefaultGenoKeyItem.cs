using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Geno Doc Default Geno Key Item record (Genealogy).
    /// </summary>
    [DataContract]
    public class GenoDocDefaultGenoKeyItem
    {
        [DataMember]
        public string DEF_GENO_KEY { get; set; }
        [DataMember]
        public int? DEF_GENO_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
