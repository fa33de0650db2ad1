/*
 * Carries one checklist item row of a checklist transaction as a serializable contract. Only the
 * [DataMember] properties are serialized, each under its own property name. The deserializer runs
 * no constructor, so any member the sender leaves out keeps its default value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist Transaction Detail record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistTransactionDetail
    {
        [DataMember]
        public int? CHECKLIST_ASSIGN_ID { get; set; }
        [DataMember]
        public int? CHECKLIST_ITEM_ID { get; set; }
        [DataMember]
        public int? CHECKLIST_TRIGGER_ID { get; set; }
        [DataMember]
        public int? CHECK_RESULT { get; set; }
        [DataMember]
        public string ITEM_REMARKS { get; set; }
        [DataMember]
        public int? ITEM_STATUS { get; set; }
        [DataMember]
        public string MANUAL_ITEM_DESCRIPTION { get; set; }
        /// <summary>
        /// Not nullable, unlike the ids around it. A payload without this member yields 0 rather
        /// than null, and that 0 can't be told apart from one the sender set.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? PARENT_ITEM_ID { get; set; }
    }
}
