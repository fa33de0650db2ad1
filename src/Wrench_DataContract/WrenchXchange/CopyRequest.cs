/*
 * Serializable request body carrying a Token string and a list of CopyFile items, one entry per
 * file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Request body for Copy (WrenchXchange).
    /// </summary>
    [DataContract]
    public class CopyRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<CopyFile> copyFile { get; set; }
    }
}
