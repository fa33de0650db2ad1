using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// BLOCK_CODE record (Master).
    /// </summary>
    [DataContract]
    public class BLOCK_CODE
    {
        [DataMember]
        public int Length { get; set; }
    }
}
