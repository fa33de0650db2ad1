/*
 * Serializable request body carrying a Token string and a list of UploadDetail items, one per
 * file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Request body for Upload (WrenchXchange).
    /// </summary>
    [DataContract]
    public class UploadRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<UploadDetail> uploadDetail { get; set; }
    }
}
