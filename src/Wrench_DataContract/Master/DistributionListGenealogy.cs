/*
 * Carries one nullable GENO_KEY with an OPERATION_ID, inside
 * DL_Masters.DistributionListGenealogys.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Distribution List Genealogy record (Master).
    /// </summary>
    [DataContract]
    public class DistributionListGenealogy
    {
        /// <summary>
        /// Null when the payload leaves it out.
        /// </summary>
        [DataMember]
        public int? GENO_KEY { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
