using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Block Master (Master).
    /// </summary>
    [DataContract]
    public class BlockMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<BlockMaster> blockMaster { get; set; }
    }
}
