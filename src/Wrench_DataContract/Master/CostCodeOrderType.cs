using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Cost Code Order Type record (Master).
    /// </summary>
    [DataContract]
    public class CostCodeOrderType
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int ORDER_TYPE_ID { get; set; }
    }
}
