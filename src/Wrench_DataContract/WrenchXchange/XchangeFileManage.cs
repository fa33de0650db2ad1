/*
 * Serializable record naming one XCHANGE_ID and a list of FILE_ID values; unlike in CopyFile,
 * FILE_ID here is a list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Xchange File Manage record (WrenchXchange).
    /// </summary>
    [DataContract]
    public class XchangeFileManage
    {
        [DataMember]
        public List<int> FILE_ID { get; set; }
        [DataMember]
        public int XCHANGE_ID { get; set; }
    }
}
