/*
 * Serializable description of one file: name, type code, URL and status, plus a key pair, an eTag
 * and a timestamp; lists of it travel in XchangeFileRequest and XchangeInfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Xchange File Info record (WrenchXchange).
    /// </summary>
    [DataContract]
    public class XchangeFileInfo
    {
        [DataMember]
        public string eTag { get; set; }
        [DataMember]
        public string fileName { get; set; }
        [DataMember]
        public int fileType { get; set; }
        [DataMember]
        public string fileURL { get; set; }
        [DataMember]
        public string partitionKey { get; set; }
        [DataMember]
        public string rowKey { get; set; }
        [DataMember]
        public int status { get; set; }
        /// <summary>
        /// Non-nullable, unlike XchangeInfo.createdOn, so a missing timestamp reads
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime timestamp { get; set; }
    }
}
