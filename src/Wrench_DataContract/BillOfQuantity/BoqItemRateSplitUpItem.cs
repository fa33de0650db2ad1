/*
 * Carries one rate split of an item: a rate, tax percentage, tax amount and total, each nullable,
 * keyed by a rate type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.BillOfQuantity
{
    /// <summary>
    /// Boq Item Rate Split Up Item record (BillOfQuantity).
    /// </summary>
    [DataContract]
    public class BoqItemRateSplitUpItem
    {
        /// <summary>
        /// The contract stores these four figures independently and does not derive the total from
        /// rate and tax.
        /// </summary>
        [DataMember]
        public decimal? BOQ_ITEM_RATE { get; set; }
        [DataMember]
        public decimal? BOQ_ITEM_RATE_TOTAL { get; set; }
        [DataMember]
        public decimal? BOQ_ITEM_TAX_AMOUNT { get; set; }
        [DataMember]
        public decimal? BOQ_ITEM_TAX_PERCENTAGE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? RATE_TYPE_ID { get; set; }
    }
}
