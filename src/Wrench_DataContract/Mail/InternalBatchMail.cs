/*
 * Links an internal mail to an optional batch; a null batchMailId means the record names no batch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Internal Batch Mail record (Mail).
    /// </summary>
    [DataContract]
    public class InternalBatchMail
    {
        [DataMember]
        public int? batchMailId { get; set; }
        [DataMember]
        public int mailId { get; set; }
    }
}
