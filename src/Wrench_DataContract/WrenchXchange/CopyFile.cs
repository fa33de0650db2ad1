/*
 * Serializable item of a CopyRequest naming a FILE_ID together with a PROCESS_ID; both read 0 when
 * absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Copy File record (WrenchXchange).
    /// </summary>
    [DataContract]
    public class CopyFile
    {
        [DataMember]
        public int FILE_ID { get; set; }
        [DataMember]
        public int PROCESS_ID { get; set; }
    }
}
