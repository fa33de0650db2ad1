/*
 * Holds three plain int members. A message that omits any of them yields 0 for that member, since
 * a non-nullable int cannot mark a value as missing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Bulk File Register record (Document).
    /// </summary>
    [DataContract]
    public class BulkFileRegister
    {
        [DataMember]
        public int IDOC_ID { get; set; }
        [DataMember]
        public int INT_REV_NO { get; set; }
        [DataMember]
        public int NEW_FILE_ID { get; set; }
    }
}
