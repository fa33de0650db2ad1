/*
 * Pairs an optional area id with an optional decimal quantity for one operation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.BillOfQuantity
{
    /// <summary>
    /// Boq Item Area Quantity Item record (BillOfQuantity).
    /// </summary>
    [DataContract]
    public class BoqItemAreaQuantityItem
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? ORD_AREA_ID { get; set; }
        /// <summary>
        /// Null here means no quantity was sent, which stays distinct from an explicit 0.
        /// </summary>
        [DataMember]
        public decimal? QTY { get; set; }
    }
}
