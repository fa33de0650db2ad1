/*
 * Header of one personal folder as a data contract; PersonalFolder carries one in
 * personalFolderHeader. Every member is nullable, so any of them can be left out of a request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Personal Folder Header record (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolderHeader
    {
        [DataMember]
        public int? BULK_OPERATION_ID { get; set; }
        /// <summary>
        /// COUNT_REQURIED, SKIP_SECURITY and SKIP_VALIDATION are nullable ints rather than bools,
        /// so each has a null state apart from 0.
        /// </summary>
        [DataMember]
        public int? COUNT_REQURIED { get; set; }
        [DataMember]
        public int? CUST_CRITERIA_ID { get; set; }
        [DataMember]
        public int? EXTENT_VIEW_MODE { get; set; }
        /// <summary>
        /// Nullable here, while PersonalFolder.FOLDER_ID beside it is a plain int.
        /// </summary>
        [DataMember]
        public int? FOLDER_ID { get; set; }
        [DataMember]
        public string FOLDER_NAME { get; set; }
        [DataMember]
        public int? OBJECT_SUB_TYPE { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int? PARENT_FOLDER_ID { get; set; }
        [DataMember]
        public int? PARENT_SL_NO { get; set; }
        /// <summary>
        /// RULE_EXTERNAL and RULE_INTERNAL are free strings; nothing in this contract parses them.
        /// </summary>
        [DataMember]
        public string RULE_EXTERNAL { get; set; }
        [DataMember]
        public string RULE_INTERNAL { get; set; }
        [DataMember]
        public int? SKIP_SECURITY { get; set; }
        [DataMember]
        public int? SKIP_VALIDATION { get; set; }
        [DataMember]
        public int? SL_NO { get; set; }
        [DataMember]
        public int? SYS_CRITERIA_ID { get; set; }
        [DataMember]
        public int? VIEW_MODE { get; set; }
    }
}
