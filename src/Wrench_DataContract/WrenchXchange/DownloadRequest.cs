/*
 * Serializable request body carrying a Token string and a list of DownloadDetail items, one per
 * file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Request body for Download (WrenchXchange).
    /// </summary>
    [DataContract]
    public class DownloadRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<DownloadDetail> downloadDetail { get; set; }
    }
}
