/*
 * Flat record of one bill-of-quantity item's fields. Every member except the strings is nullable,
 * so a value that is never sent stays null rather than becoming 0 or a default date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.BillOfQuantity
{
    /// <summary>
    /// BOQItem Boq Item Details record (BillOfQuantity).
    /// </summary>
    [DataContract]
    public class BOQItemBoqItemDetails
    {
        /// <summary>
        /// This has the same name and type as BOQ_ID in BOQHdr.
        /// </summary>
        [DataMember]
        public int? BOQ_ID { get; set; }
        [DataMember]
        public string BOQ_ITEM_CODE { get; set; }
        [DataMember]
        public string BOQ_ITEM_DESCRIPTION { get; set; }
        [DataMember]
        public int? BOQ_ITEM_ID { get; set; }
        [DataMember]
        public string BOQ_ITEM_SHORT_DESCRIPTION { get; set; }
        [DataMember]
        public int? BOQ_ITEM_TYPE { get; set; }
        [DataMember]
        public int? BOQ_PARENT_ITEM_ID { get; set; }
        [DataMember]
        public int? BOQ_TYPE_ID { get; set; }
        [DataMember]
        public int? BUDGET_LINEITEM_ID { get; set; }
        [DataMember]
        public int? CURRENCY_ID { get; set; }
        [DataMember]
        public decimal? ESTIMATED_RATE { get; set; }
        /// <summary>
        /// This is an int? rather than a bool, so it is serialized as a number, not as true or
        /// false.
        /// </summary>
        [DataMember]
        public int? IS_RATE_ONLY { get; set; }
        [DataMember]
        public string MAKE { get; set; }
        [DataMember]
        public string MATERIAL_CODE { get; set; }
        [DataMember]
        public string MODEL { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        /// <summary>
        /// QTY, RATE, TAX_AMOUNT and TAX_PERCENTAGE are decimal?, so amounts keep exact decimal
        /// digits. The class stores each one as sent and computes none of them from the others.
        /// </summary>
        [DataMember]
        public decimal? QTY { get; set; }
        [DataMember]
        public decimal? RATE { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
        [DataMember]
        public decimal? TAX_AMOUNT { get; set; }
        [DataMember]
        public decimal? TAX_PERCENTAGE { get; set; }
        [DataMember]
        public int? UOM_ID { get; set; }
        /// <summary>
        /// This is free text, while the start date below is typed as DateTime?. BOQItemRequest
        /// carries both of these members as strings.
        /// </summary>
        [DataMember]
        public string BOQ_CONSTRUCTION_PERIOD { get; set; }
        [DataMember]
        public DateTime? BOQ_EXECUTION_START_DATE { get; set; }
    }
}
