/*
 * Holds a snag group's header values. Apart from GROUP_NAME and SNAG_GROUP_ID, every member has
 * the same name and type as a member of SnagHeader. The two classes are unrelated, so a field
 * added to one does not appear in the other.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Snag Group Header record (DefectManagement).
    /// </summary>
    [DataContract]
    public class SnagGroupHeader
    {
        [DataMember]
        public int? APPROVER { get; set; }
        [DataMember]
        public string GROUP_NAME { get; set; }
        /// <summary>
        /// This is a string rather than a bool or an int, so the contract itself places no limit on
        /// which text values arrive here.
        /// </summary>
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
        public int? SNAG_GROUP_ID { get; set; }
        [DataMember]
        public int? SPECIALISATION_ID { get; set; }
        [DataMember]
        public int? VENDOR_ID { get; set; }
    }
}
