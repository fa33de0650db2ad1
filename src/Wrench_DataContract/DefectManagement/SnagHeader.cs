/*
 * Holds the scalar fields of one snag, sent in Snaglist.snagHeader. Every value-typed member
 * except SKIP_EDIT_SECURITY is nullable, so a message can leave any of those unset and the
 * receiver sees null rather than 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Snag Header record (DefectManagement).
    /// </summary>
    [DataContract]
    public class SnagHeader
    {
        [DataMember]
        public int? APPROVER { get; set; }
        [DataMember]
        public int? BOQ_ITEM_ID { get; set; }
        /// <summary>
        /// Because this is decimal?, base-10 fractions such as 1.5 round-trip exactly. The unit
        /// value travels separately as the nullable COMPLIANCE_DURATION_TYPE.
        /// </summary>
        [DataMember]
        public decimal? COMPLIANCE_DURATION { get; set; }
        [DataMember]
        public int? COMPLIANCE_DURATION_TYPE { get; set; }
        [DataMember]
        public DateTime? CREATED_ON { get; set; }
        [DataMember]
        public int? DEFECT_CATEGORY_ID { get; set; }
        [DataMember]
        public string IS_PPA_ENABLED { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public int? ORD_AREA_ID { get; set; }
        [DataMember]
        public int? ORIGIN_ID { get; set; }
        [DataMember]
        public int? PARENT_TASK_ID { get; set; }
        /// <summary>
        /// PENALTY is a string, so this contract does not enforce any numeric format on it.
        /// </summary>
        [DataMember]
        public string PENALTY { get; set; }
        [DataMember]
        public string ROOT_CAUSE { get; set; }
        [DataMember]
        public int? SEVERITY { get; set; }
        /// <summary>
        /// This is the only non-nullable value member here. An omitted value and an explicit 0 both
        /// deserialize as 0 and cannot be told apart.
        /// </summary>
        [DataMember]
        public int SKIP_EDIT_SECURITY { get; set; }
        [DataMember]
        public string SNAG_DESCRIPTION { get; set; }
        [DataMember]
        public int? SNAG_ID { get; set; }
        [DataMember]
        public string SNAG_LOCATION { get; set; }
        [DataMember]
        public int? SNAG_PRIORITY { get; set; }
        [DataMember]
        public string SNAG_REF_NO { get; set; }
        [DataMember]
        public string SNAG_REMARKS { get; set; }
        [DataMember]
        public int? SPECIALISATION_ID { get; set; }
        [DataMember]
        public DateTime? TARGET_DATE { get; set; }
        [DataMember]
        public int? VENDOR_ID { get; set; }
    }
}
