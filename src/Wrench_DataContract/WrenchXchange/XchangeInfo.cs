/*
 * Serializable description of one exchanged object: its id, type, reference number and
 * description, source and target system ids, creator, status and keys, with lists of its files
 * (XchangeFileInfo) and further details (XchangeMoreInfo).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Xchange Info record (WrenchXchange).
    /// </summary>
    [DataContract]
    public class XchangeInfo
    {
        [DataMember]
        public string createdBy { get; set; }
        /// <summary>
        /// Nullable, so an unset creation time is null rather than DateTime.MinValue, while
        /// timestamp below stays non-nullable.
        /// </summary>
        [DataMember]
        public DateTime? createdOn { get; set; }
        [DataMember]
        public string eTag { get; set; }
        [DataMember]
        public string objectDescription { get; set; }
        [DataMember]
        public int objectId { get; set; }
        [DataMember]
        public string objectRefNo { get; set; }
        [DataMember]
        public int objectType { get; set; }
        [DataMember]
        public string objectTypeName { get; set; }
        [DataMember]
        public string partitionKey { get; set; }
        [DataMember]
        public string rowKey { get; set; }
        /// <summary>
        /// System ids are strings here, whereas WrenchXchangePropertyMapping holds SOURCE_SYSTEM_ID
        /// as int?.
        /// </summary>
        [DataMember]
        public string sourceSystemId { get; set; }
        /// <summary>
        /// Nullable, unlike the int status of XchangeFileInfo and XchangeEnrollment.
        /// </summary>
        [DataMember]
        public int? status { get; set; }
        [DataMember]
        public string targetSystemId { get; set; }
        [DataMember]
        public DateTime timestamp { get; set; }
        [DataMember]
        public List<XchangeFileInfo> xchangeFileInfo { get; set; }
        [DataMember]
        public List<XchangeMoreInfo> xchangeMoreInfo { get; set; }
    }
}
