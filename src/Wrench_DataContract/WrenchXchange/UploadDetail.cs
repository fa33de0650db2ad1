/*
 * Serializable item of an UploadRequest naming a file by FILE_NAME, FILE_PATH and FOLDER_NAME,
 * with a PROCESS_ID that reads 0 when absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Upload Detail record (WrenchXchange).
    /// </summary>
    [DataContract]
    public class UploadDetail
    {
        [DataMember]
        public string FILE_NAME { get; set; }
        [DataMember]
        public string FILE_PATH { get; set; }
        [DataMember]
        public string FOLDER_NAME { get; set; }
        [DataMember]
        public int PROCESS_ID { get; set; }
    }
}
