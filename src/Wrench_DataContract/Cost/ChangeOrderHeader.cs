/*
 * Holds the header of one change order: its date, reference number, remarks, status, type,
 * category and the order it belongs to. Every member is nullable, so an omitted one reads as null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Cost
{
    /// <summary>
    /// Change Order Header record (Cost).
    /// </summary>
    [DataContract]
    public class ChangeOrderHeader
    {
        [DataMember]
        public int? CATEGORY_ID { get; set; }
        [DataMember]
        public DateTime? CHANGE_ORDER_DATE { get; set; }
        [DataMember]
        public int? CHANGE_ORDER_ID { get; set; }
        [DataMember]
        public string CHANGE_ORDER_REF_NO { get; set; }
        [DataMember]
        public string CHANGE_ORDER_REMARKS { get; set; }
        [DataMember]
        public int? CHANGE_ORDER_STATUS { get; set; }
        [DataMember]
        public int? CHANGE_ORDER_TYPE { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
    }
}
