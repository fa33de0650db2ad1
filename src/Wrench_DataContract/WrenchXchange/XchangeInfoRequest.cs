/*
 * Serializable request body carrying a token and a list of XchangeInfo entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Request body for Xchange Info (WrenchXchange).
    /// </summary>
    [DataContract]
    public class XchangeInfoRequest
    {
        /// <summary>
        /// Lower-cased, unlike the Token of the other request bodies; the serialized member name
        /// follows the property name as written.
        /// </summary>
        [DataMember]
        public string token { get; set; }
        [DataMember]
        public List<XchangeInfo> xchangeInfo { get; set; }
    }
}
