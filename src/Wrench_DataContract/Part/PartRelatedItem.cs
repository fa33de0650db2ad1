using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part Related Item record (Part).
    /// </summary>
    [DataContract]
    public class PartRelatedItem
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int RELATED_PART_ID { get; set; }
    }
}
