/*
 * Data contract carrying a nullable IDOC_ID, shaped like NCRDocument, with OPERATION_ID as a plain
 * int that reads 0 when unset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Snag Document record (DefectManagement).
    /// </summary>
    [DataContract]
    public class SnagDocument
    {
        [DataMember]
        public int? IDOC_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
