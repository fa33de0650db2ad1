/*
 * Pairs a document type with a NEED_REF_DOC flag held as a string and an operation identifier.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Geno Doc Distribution Option record (Genealogy).
    /// </summary>
    [DataContract]
    public class GenoDocDistributionOption
    {
        /// <summary>
        /// Non-nullable, so an omitted type arrives as 0.
        /// </summary>
        [DataMember]
        public int DOC_TYPE { get; set; }
        [DataMember]
        public string NEED_REF_DOC { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
