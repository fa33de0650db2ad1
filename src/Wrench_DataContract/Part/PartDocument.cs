using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part Document record (Part).
    /// </summary>
    [DataContract]
    public class PartDocument
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
