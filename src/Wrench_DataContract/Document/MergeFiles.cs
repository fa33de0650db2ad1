/*
 * Carries a list of file ids under the name FILE_ID. The list is null when omitted, and its order
 * is preserved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Merge Files record (Document).
    /// </summary>
    [DataContract]
    public class MergeFiles
    {
        [DataMember]
        public List<int> FILE_ID { get; set; }
    }
}
