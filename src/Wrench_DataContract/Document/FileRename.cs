/*
 * Pairs a plain int FILE_ID, which is 0 when omitted, with a FILE_NAME string that stays null when
 * omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// File Rename record (Document).
    /// </summary>
    [DataContract]
    public class FileRename
    {
        [DataMember]
        public int FILE_ID { get; set; }
        [DataMember]
        public string FILE_NAME { get; set; }
    }
}
