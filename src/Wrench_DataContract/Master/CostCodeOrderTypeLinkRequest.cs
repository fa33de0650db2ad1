using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Cost Code Order Type Link (Master).
    /// </summary>
    [DataContract]
    public class CostCodeOrderTypeLinkRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<CostCodeOrderTypeLink> costCodeOrderTypeLink { get; set; }
    }
}
