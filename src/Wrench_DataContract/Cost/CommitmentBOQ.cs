/*
 * Links one BOQ item to a commitment as a nested row, with its own quantity and rate as strings.
 * BOQ_ITEM_ID and OPERATION_ID are plain ints and fall back to 0 when missing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Commitment BOQ record (Cost).
    /// </summary>
    [DataContract]
    public class CommitmentBOQ
    {
        [DataMember]
        public int BOQ_ITEM_ID { get; set; }
        [DataMember]
        public int? BUDGET_LINEITEM_ID { get; set; }
        [DataMember]
        public int? COMMITMENT_BOQ_ID { get; set; }
        [DataMember]
        public string QUANTITY { get; set; }
        [DataMember]
        public string RATE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
