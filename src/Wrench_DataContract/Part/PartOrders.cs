/*
 * One entry of Part.PartOrders, holding ORDER_ID, PART_ORDER_ID and OPERATION_ID as non-nullable
 * ints that read as 0 when absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part Orders record (Part).
    /// </summary>
    [DataContract]
    public class PartOrders
    {
        [DataMember]
        public int ORDER_ID { get; set; }
        [DataMember]
        public int PART_ORDER_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
