using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Block Master Item record (Master).
    /// </summary>
    [DataContract]
    public class BlockMasterItem
    {
        [DataMember]
        public int? BLOCK_ID { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
