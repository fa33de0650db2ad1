/*
 * Links a category to a parent category number and an optional source item for serialization.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.BillOfQuantity
{
    /// <summary>
    /// Boq Category Item record (BillOfQuantity).
    /// </summary>
    [DataContract]
    public class BoqCategoryItem
    {
        /// <summary>
        /// Held as a byte, so only values 0 to 255 can be carried.
        /// </summary>
        [DataMember]
        public byte CATEGORY_ID { get; set; }
        [DataMember]
        public int? FROM_BOQ_ITEM_ID { get; set; }
        [DataMember]
        public string PARENT_CATEGORY_NO { get; set; }
    }
}
