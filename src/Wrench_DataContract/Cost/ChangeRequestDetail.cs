/*
 * Carries one line of a change request against an object id. It has the same shape as
 * ChangeOrderDetail, without the reference back to a change request detail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Change Request Detail record (Cost).
    /// </summary>
    [DataContract]
    public class ChangeRequestDetail
    {
        [DataMember]
        public decimal? AMOUNT { get; set; }
        [DataMember]
        public int? CHANGE_REQUEST_DTL_ID { get; set; }
        [DataMember]
        public string CHANGE_REQUEST_DTL_REMARKS { get; set; }
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public decimal? QUANTITY { get; set; }
        /// <summary>
        /// Text, not a decimal like AMOUNT and QUANTITY, so the serializer takes any string value.
        /// </summary>
        [DataMember]
        public string RATE { get; set; }
    }
}
