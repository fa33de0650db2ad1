/*
 * Holds the header of one change request, with the same shape as ChangeOrderHeader but under
 * CHANGE_REQUEST_ names. All members are nullable, so the contract requires none of them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Change Request Header record (Cost).
    /// </summary>
    [DataContract]
    public class ChangeRequestHeader
    {
        [DataMember]
        public int? CATEGORY_ID { get; set; }
        [DataMember]
        public DateTime? CHANGE_REQUEST_DATE { get; set; }
        [DataMember]
        public int? CHANGE_REQUEST_ID { get; set; }
        [DataMember]
        public string CHANGE_REQUEST_REF_NO { get; set; }
        [DataMember]
        public string CHANGE_REQUEST_REMARKS { get; set; }
        [DataMember]
        public int? CHANGE_REQUEST_STATUS { get; set; }
        [DataMember]
        public int? CHANGE_REQUEST_TYPE { get; set; }
        /// <summary>
        /// The same kind of nullable order id that ChangeOrderHeader and BudgetLineItem carry.
        /// </summary>
        [DataMember]
        public int? ORDER_ID { get; set; }
    }
}
