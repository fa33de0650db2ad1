/*
 * Describes one checklist item: description, remarks, type, level code, serial number and check
 * point, with PARENT_ITEM_ID able to link it under another item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Item Detail record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistItemDetail
    {
        [DataMember]
        public int? CHECKLIST_ITEM_ID { get; set; }
        [DataMember]
        public int? CHECK_POINT_ID { get; set; }
        [DataMember]
        public string ITEM_DESCRIPTION { get; set; }
        [DataMember]
        public string ITEM_LEVEL_CODE { get; set; }
        [DataMember]
        public string ITEM_REMARKS { get; set; }
        [DataMember]
        public int? ITEM_TYPE { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        /// <summary>
        /// Nullable, so an item can be sent with no parent id at all; SL_NO is nullable too.
        /// </summary>
        [DataMember]
        public int? PARENT_ITEM_ID { get; set; }
        [DataMember]
        public int? SL_NO { get; set; }
    }
}
