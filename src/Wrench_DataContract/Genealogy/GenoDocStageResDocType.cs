using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Geno Doc Stage Res Doc Type record (Genealogy).
    /// </summary>
    [DataContract]
    public class GenoDocStageResDocType
    {
        [DataMember]
        public int DOC_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
