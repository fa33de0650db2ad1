using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// File Template Detail record (Document).
    /// </summary>
    [DataContract]
    public class FileTemplateDetail
    {
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int SL_NO { get; set; }
    }
}
