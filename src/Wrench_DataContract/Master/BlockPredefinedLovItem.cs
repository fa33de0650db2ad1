using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Block Predefined Lov Item record (Master).
    /// </summary>
    [DataContract]
    public class BlockPredefinedLovItem
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
