using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// BLOCK_DESC record (Master).
    /// </summary>
    [DataContract]
    public class BLOCK_DESC
    {
        [DataMember]
        public int Length { get; set; }
    }
}
