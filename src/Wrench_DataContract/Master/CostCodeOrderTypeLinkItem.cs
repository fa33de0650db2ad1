using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Cost Code Order Type Link Item record (Master).
    /// </summary>
    [DataContract]
    public class CostCodeOrderTypeLinkItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
