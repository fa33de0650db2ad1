/*
 * Links a cost code to a list of order types, with optional APPLY_TO_CHILDS and PROCESS_ID values.
 * CostCodeOrderTypeLinkRequest sends a list of these.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Cost Code Order Type Link record (Master).
    /// </summary>
    [DataContract]
    public class CostCodeOrderTypeLink
    {
        [DataMember]
        public int? APPLY_TO_CHILDS { get; set; }
        [DataMember]
        public int? COST_CODE_ID { get; set; }
        [DataMember]
        public List<CostCodeOrderType> costCodeOrderTypes { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
