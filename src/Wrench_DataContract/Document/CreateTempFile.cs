using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Create Temp File record (Document).
    /// </summary>
    [DataContract]
    public class CreateTempFile
    {
        [DataMember]
        public string CONTENT { get; set; }
    }
}
