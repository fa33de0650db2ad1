/*
 * Collects, under one GROUP_CODE, a list of GroupAdminUser entries and a list of GroupUsers
 * entries, each entry being an operation-and-user pair.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Group Users Info record (Master).
    /// </summary>
    [DataContract]
    public class GroupUsersInfo
    {
        [DataMember]
        public int GROUP_CODE { get; set; }
        [DataMember]
        public List<GroupAdminUser> groupAdminUsers { get; set; }
        [DataMember]
        public List<Master.GroupUsers> groupUsers { get; set; }
        /// <summary>
        /// removeAllUsersFromGroup is a nullable int rather than a bool, so it can be absent, 0, or
        /// any other number.
        /// </summary>
        [DataMember]
        public int? removeAllUsersFromGroup { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
