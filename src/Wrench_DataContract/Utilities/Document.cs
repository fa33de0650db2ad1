/*
 * Holds what is needed to reach a document at a URL: network credentials, a proxy that may be
 * null, and a timeout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Document record (Utilities).
    /// </summary>
    [DataContract]
    public class Document
    {
        [DataMember]
        public System.Net.NetworkCredential Credentials { get; set; }
        [DataMember]
        public System.Net.WebProxy Proxy { get; set; }
        /// <summary>
        /// Timeout is a plain int with no unit stated in this type, and it is 0 when not set.
        /// </summary>
        [DataMember]
        public int Timeout { get; set; }
        [DataMember]
        public string Url { get; set; }
    }
}
