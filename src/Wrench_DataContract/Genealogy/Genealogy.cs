/*
 * One genealogy row for GenealogyRequest. GENO_KEY, PARENT_GENO_KEY and PROCESS_ID are nullable,
 * whereas OPERATION_ID, SL_NO and PARENT_SL_NO are plain ints that always carry a number, 0 when
 * omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Genealogy record (Genealogy).
    /// </summary>
    [DataContract]
    public class Genealogy
    {
        [DataMember]
        public int? GENO_KEY { get; set; }
        [DataMember]
        public string LEVEL_CODE { get; set; }
        [DataMember]
        public string LEVEL_DESCRIPTION { get; set; }
        [DataMember]
        public int? PARENT_GENO_KEY { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int PARENT_SL_NO { get; set; }
        [DataMember]
        public int SL_NO { get; set; }
    }
}
