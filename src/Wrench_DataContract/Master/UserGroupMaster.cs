/*
 * Defines one user group with its code, description, calendar, self-registration setting, four IS_
 * string flags and a nullable PROCESS_ID. UserGroupMasterRequest sends a list of these with a
 * Token.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// User Group Master record (Master).
    /// </summary>
    [DataContract]
    public class UserGroupMaster
    {
        [DataMember]
        public int? CALENDAR_ID { get; set; }
        [DataMember]
        public int? ENABLE_SELF_REGISTRATION { get; set; }
        [DataMember]
        public int? GROUP_CODE { get; set; }
        [DataMember]
        public string GROUP_DESC { get; set; }
        /// <summary>
        /// IS_CUST, IS_OU, IS_PM and IS_VEND are strings, while ENABLE_SELF_REGISTRATION is int?,
        /// so these flags do not share one representation.
        /// </summary>
        [DataMember]
        public string IS_CUST { get; set; }
        [DataMember]
        public string IS_OU { get; set; }
        [DataMember]
        public string IS_PM { get; set; }
        [DataMember]
        public string IS_VEND { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
