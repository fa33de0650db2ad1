/*
 * Describes one object within a CR: its own and related object references, expected completion
 * date, workflow team, and a set of NEXT_ revision fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// CRObject Details record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class CRObjectDetails
    {
        [DataMember]
        public int? CR_OBJ_ID { get; set; }
        [DataMember]
        public DateTime? EXPECTED_COMP_DATE { get; set; }
        /// <summary>
        /// INT_REV_NO and OBJECT_TYPE are non-nullable ints, so they read as 0 when absent, unlike
        /// the nullable ids around them.
        /// </summary>
        [DataMember]
        public int INT_REV_NO { get; set; }
        /// <summary>
        /// Held as a string rather than a bool, so whatever text the sender uses passes through
        /// unchanged.
        /// </summary>
        [DataMember]
        public string IS_LCS_USER_REV_NO_OVERRIDEN { get; set; }
        [DataMember]
        public string NEXT_LCS_CODE { get; set; }
        [DataMember]
        public int? NEXT_LCS_REV_SERIES_ID { get; set; }
        /// <summary>
        /// These NEXT_ index and value members are all strings, so no numeric format is enforced on
        /// them.
        /// </summary>
        [DataMember]
        public string NEXT_REV_NO_INDEX { get; set; }
        [DataMember]
        public string NEXT_USER_REV_NO_INDEX { get; set; }
        [DataMember]
        public string NEXT_USER_REV_NO_VALUE { get; set; }
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int? RELATED_OBJECT_ID { get; set; }
        [DataMember]
        public int? RELATED_OBJECT_TYPE { get; set; }
        [DataMember]
        public int? WF_TEAM_ID { get; set; }
    }
}
