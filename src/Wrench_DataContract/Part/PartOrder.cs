using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part Order record (Part).
    /// </summary>
    [DataContract]
    public class PartOrder
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int ORDER_ID { get; set; }
    }
}
