/*
 * Describes one budget line item. Its number and description are text; quantity, rate and PR_VALUE
 * are nullable decimals; and it links to a cost code, order, process and rule set by nullable id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Budget Line Item record (Cost).
    /// </summary>
    [DataContract]
    public class BudgetLineItem
    {
        /// <summary>
        /// Has no OPERATION_ID of its own. BudgetLineItemRequest carries a single BULK_OPERATION_ID
        /// next to the whole list instead.
        /// </summary>
        [DataMember]
        public string BUDGET_LINEITEM_DESC { get; set; }
        [DataMember]
        public int? BUDGET_LINEITEM_ID { get; set; }
        [DataMember]
        public string BUDGET_LINEITEM_NO { get; set; }
        [DataMember]
        public decimal? BUDGET_QUANTITY { get; set; }
        [DataMember]
        public decimal? BUDGET_RATE { get; set; }
        [DataMember]
        public int? COST_CODE_ID { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public decimal? PR_VALUE { get; set; }
        [DataMember]
        public int? RULE_SET_ID { get; set; }
    }
}
