/*
 * Sends a list of BudgetLineItem rows with a Token string and one nullable BULK_OPERATION_ID,
 * which is set once for the whole list rather than per row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Request body for Budget Line Item (Cost).
    /// </summary>
    [DataContract]
    public class BudgetLineItemRequest
    {
        [DataMember]
        public int? BULK_OPERATION_ID { get; set; }
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<BudgetLineItem> budgetLineItems { get; set; }
    }
}
