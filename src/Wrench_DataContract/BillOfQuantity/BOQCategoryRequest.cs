/*
 * Holds the input of a bill-of-quantity category request as a serializable set of properties,
 * whose list member carries the category entries themselves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.BillOfQuantity
{
    /// <summary>
    /// Request body for BOQCategory (BillOfQuantity).
    /// </summary>
    [DataContract]
    public class BOQCategoryRequest
    {
        [DataMember]
        public string CATEGORY_INDEX { get; set; }
        [DataMember]
        public int? From_Boq_Id { get; set; }
        [DataMember]
        public int? ORGANISATION_ID { get; set; }
        /// <summary>
        /// Unlike the nullable ids beside it, this is a plain int, so a message that omits it
        /// yields 0.
        /// </summary>
        [DataMember]
        public int REQUEST_ID { get; set; }
        [DataMember]
        public List<BoqCategoryItem> boqCategory { get; set; }
    }
}
