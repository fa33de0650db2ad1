using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part Item record (Part).
    /// </summary>
    [DataContract]
    public class PartItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public PartInfo PartInfo { get; set; }
    }
}
