using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Request body for Change Order (Cost).
    /// </summary>
    [DataContract]
    public class ChangeOrderRequest
    {
        [DataMember]
        public List<ChangeOrder> ChangeOrders { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
