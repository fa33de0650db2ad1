/*
 * Links a GROUP_CODE to a checklist item, with INHERITED_FROM_ITEM_ID naming another item id. Only
 * OPERATION_ID is non-nullable, and it falls back to 0 when missing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist User Group Header record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistUserGroupHeader
    {
        [DataMember]
        public int? CHECKLIST_ITEM_ID { get; set; }
        [DataMember]
        public int? GROUP_CODE { get; set; }
        [DataMember]
        public int? INHERITED_FROM_ITEM_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
