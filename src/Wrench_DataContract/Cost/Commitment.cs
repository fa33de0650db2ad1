/*
 * Describes one commitment, with its BOQ rows and attachments nested inside it, so one element of
 * CommitmentRequest carries the whole tree. It links by nullable id to a budget line item, cost
 * code, order, change order, tender, origin and currency. QUANTITY, RATE, TOTAL_AMOUNT,
 * CONVERSION_RATE and PR_RAISED_VALUE travel as strings, so the contract accepts any text for
 * them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Commitment record (Cost).
    /// </summary>
    [DataContract]
    public class Commitment
    {
        [DataMember]
        public int? BUDGET_LINEITEM_ID { get; set; }
        [DataMember]
        public int? CATEGORY_ID { get; set; }
        [DataMember]
        public int? CHANGE_ORDER_ID { get; set; }
        [DataMember]
        public DateTime? COMMITMENT_DATE { get; set; }
        [DataMember]
        public string COMMITMENT_DESCRIPTION { get; set; }
        [DataMember]
        public int? COMMITMENT_ID { get; set; }
        [DataMember]
        public string COMMITMENT_REF_NO { get; set; }
        [DataMember]
        public int? COMMITMENT_STATUS { get; set; }
        [DataMember]
        public int? COMMITMENT_TYPE { get; set; }
        [DataMember]
        public DateTime? CONVERSION_DATE { get; set; }
        [DataMember]
        public string CONVERSION_RATE { get; set; }
        [DataMember]
        public int? COST_CODE_ID { get; set; }
        [DataMember]
        public int? CURRENCY_ID { get; set; }
        /// <summary>
        /// Placement of this mixed-case name in ordinal order: it sorts after every all-caps CO and
        /// CU name, because 'o' follows 'O' and 'U', and before ORDER_ID, because 'C' precedes 'O'.
        /// Its serialized position therefore matches its declared one, and renaming it would move
        /// it.
        /// </summary>
        [DataMember]
        public List<CommitmentBOQ> CommitmentBOQ { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public int? ORIGIN_ID { get; set; }
        [DataMember]
        public int? PAYMENT_DAYS { get; set; }
        [DataMember]
        public string PO_NO { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public string PR_NO { get; set; }
        [DataMember]
        public string PR_RAISED_VALUE { get; set; }
        [DataMember]
        public string QUANTITY { get; set; }
        [DataMember]
        public string RATE { get; set; }
        [DataMember]
        public int? TENDER_ID { get; set; }
        [DataMember]
        public string TOTAL_AMOUNT { get; set; }
        /// <summary>
        /// The lowercase first letter puts it last in ordinal order, after TOTAL_AMOUNT.
        /// </summary>
        [DataMember]
        public List<CommitmentAttachments> commitmentAttachments { get; set; }
    }
}
