/*
 * Bundles one ChangeOrderHeader with its ChangeOrderDetail rows under a nullable PROCESS_ID. The
 * list property's singular name is also its wire name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Change Order record (Cost).
    /// </summary>
    [DataContract]
    public class ChangeOrder
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public List<ChangeOrderDetail> changeOrderDetail { get; set; }
        [DataMember]
        public ChangeOrderHeader changeOrderHeader { get; set; }
    }
}
