/*
 * Describes one cost baseline by number, description and remarks, tied to an order and a process
 * by nullable id. It has no OPERATION_ID, so the contract carries no per-row operation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Cost Baseline Detail record (Cost).
    /// </summary>
    [DataContract]
    public class CostBaselineDetail
    {
        [DataMember]
        public string BASELINE_DESC { get; set; }
        [DataMember]
        public string BASELINE_NO { get; set; }
        [DataMember]
        public string BASELINE_REMARKS { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
