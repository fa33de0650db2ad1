/*
 * Data contract carrying a nullable IDOC_ID for NCRList.nCRDocuments, with OPERATION_ID as a plain
 * int that reads 0 when unset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// NCRDocument record (DefectManagement).
    /// </summary>
    [DataContract]
    public class NCRDocument
    {
        [DataMember]
        public int? IDOC_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
