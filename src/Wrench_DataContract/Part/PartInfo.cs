using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part Info record (Part).
    /// </summary>
    [DataContract]
    public class PartInfo
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? PART_ID { get; set; }
    }
}
