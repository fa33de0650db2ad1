/*
 * Has three plain int members: FILE_ID, RELATED_IDOC_ID and OPERATION_ID. Each reads 0 when
 * omitted, so a missing id cannot be told from 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Live Comment Session Files record (Document).
    /// </summary>
    [DataContract]
    public class LiveCommentSessionFiles
    {
        [DataMember]
        public int FILE_ID { get; set; }
        [DataMember]
        public int RELATED_IDOC_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
