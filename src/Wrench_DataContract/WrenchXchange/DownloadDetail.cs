/*
 * Serializable item of a DownloadRequest giving a FILE_URL and a TARGET_PATH, with a PROCESS_ID
 * and an XCHANGE_CODE.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Download Detail record (WrenchXchange).
    /// </summary>
    [DataContract]
    public class DownloadDetail
    {
        [DataMember]
        public string FILE_URL { get; set; }
        /// <summary>
        /// The only non-nullable member, so it reads 0 when absent while the strings stay null.
        /// </summary>
        [DataMember]
        public int PROCESS_ID { get; set; }
        [DataMember]
        public string TARGET_PATH { get; set; }
        [DataMember]
        public string XCHANGE_CODE { get; set; }
    }
}
