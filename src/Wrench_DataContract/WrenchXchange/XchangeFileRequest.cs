/*
 * Serializable request body carrying a Token string and a list of XchangeFileInfo entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Request body for Xchange File (WrenchXchange).
    /// </summary>
    [DataContract]
    public class XchangeFileRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<XchangeFileInfo> xchangeFileInfo { get; set; }
    }
}
