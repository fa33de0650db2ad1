using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part UOMConv Factor Item record (Part).
    /// </summary>
    [DataContract]
    public class PartUOMConvFactorItem
    {
        [DataMember]
        public int? OPERATION_ID { get; set; }
    }
}
