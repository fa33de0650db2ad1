/*
 * Serializable extra detail of an XchangeInfo: an ObjectMoreInfo text with an int type code, a
 * TargetSystemId and a partitionKey/rowKey pair.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Xchange More Info record (WrenchXchange).
    /// </summary>
    [DataContract]
    public class XchangeMoreInfo
    {
        [DataMember]
        public string ObjectMoreInfo { get; set; }
        [DataMember]
        public int ObjectMoreInfoType { get; set; }
        /// <summary>
        /// Pascal-cased like ObjectMoreInfo, unlike the camel-cased keys below; each serialized
        /// name follows its property name as written.
        /// </summary>
        [DataMember]
        public string TargetSystemId { get; set; }
        [DataMember]
        public string partitionKey { get; set; }
        [DataMember]
        public string rowKey { get; set; }
    }
}
