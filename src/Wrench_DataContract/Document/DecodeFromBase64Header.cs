/*
 * Has three string members, each null when a message omits it. Nothing in the contract checks that
 * BASE_64_STRING holds valid Base64 or that FILE_TYPE matches it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Decode From Base64Header record (Document).
    /// </summary>
    [DataContract]
    public class DecodeFromBase64Header
    {
        [DataMember]
        public string BASE_64_STRING { get; set; }
        [DataMember]
        public string FILE_TYPE { get; set; }
        [DataMember]
        public string FILE_URL { get; set; }
    }
}
