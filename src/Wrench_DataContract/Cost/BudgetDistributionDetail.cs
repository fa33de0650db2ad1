/*
 * Holds one dated slice of a budget line item's distribution. Amount, quantity and rate are
 * separate nullable decimals, and nothing in this contract derives the amount from the other two.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Budget Distribution Detail record (Cost).
    /// </summary>
    [DataContract]
    public class BudgetDistributionDetail
    {
        [DataMember]
        public int? BUDGET_DISTRIBUTION_DTL_ID { get; set; }
        /// <summary>
        /// decimal keeps base-10 values exact, so an amount such as 0.10 round-trips without binary
        /// rounding.
        /// </summary>
        [DataMember]
        public decimal? BUDGET_DIST_AMOUNT { get; set; }
        [DataMember]
        public DateTime? BUDGET_DIST_DATE { get; set; }
        [DataMember]
        public decimal? BUDGET_DIST_QUANTITY { get; set; }
        [DataMember]
        public decimal? BUDGET_DIST_RATE { get; set; }
        [DataMember]
        public int? BUDGET_LINEITEM_ID { get; set; }
        [DataMember]
        public int? DISTRIBUTION_RULE_ID { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int? SL_NO { get; set; }
    }
}
