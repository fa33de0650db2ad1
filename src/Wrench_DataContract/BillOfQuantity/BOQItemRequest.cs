/*
 * Input of a bill-of-quantity item request, combining a list of full BOQItem records with single
 * details and rate split-up objects and a few flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.BillOfQuantity
{
    /// <summary>
    /// Request body for BOQItem (BillOfQuantity).
    /// </summary>
    [DataContract]
    public class BOQItemRequest
    {
        [DataMember]
        public string BOQ_CONSTRUCTION_PERIOD { get; set; }
        /// <summary>
        /// This is text here, whereas BOQItemBoqItemDetails types the same member as DateTime?; no
        /// conversion happens in this class.
        /// </summary>
        [DataMember]
        public string BOQ_EXECUTION_START_DATE { get; set; }
        [DataMember]
        public int? BULK_OPERATION_ID { get; set; }
        [DataMember]
        public int? Boq_Item_Id { get; set; }
        /// <summary>
        /// The plain int and bool members read 0 and false when they are absent from the message.
        /// </summary>
        [DataMember]
        public int ITEM_INDEX { get; set; }
        [DataMember]
        public bool TENDER_TO_SITE_COPY { get; set; }
        [DataMember]
        public List<BOQItem> boqItem { get; set; }
        [DataMember]
        public BoqItemDetails boqItemDetails { get; set; }
        [DataMember]
        public BOQItemRateSplitup boqItemRateSplitUp { get; set; }
        [DataMember]
        public BoqItemUpdateRateSplelup boqItemUpdateRateSplelup { get; set; }
    }
}
