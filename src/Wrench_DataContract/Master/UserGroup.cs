/*
 * Group membership row used in User.userGroup. It also carries privilege, mandatory and FNA
 * members, all of them nullable or strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// User Group record (Master).
    /// </summary>
    [DataContract]
    public class UserGroup
    {
        /// <summary>
        /// GROUP_CODE is int here but a string in UserProjectRole and WfTeamResGroup.
        /// </summary>
        [DataMember]
        public int GROUP_CODE { get; set; }
        [DataMember]
        public int? IS_PRIMARY { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        /// <summary>
        /// Self-referencing member: each item can hold another list of UserGroup objects, so the
        /// serialized data can nest as deep as the sender supplies.
        /// </summary>
        [DataMember]
        public List<UserGroup> UserGroupPrivilegeMappingCollection { get; set; }
        [DataMember]
        public string GROUP_NAME { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
        [DataMember]
        public int? PRIVILEGE_ID { get; set; }
        [DataMember]
        public int? IS_MANDATORY { get; set; }
        [DataMember]
        public int? FNA_ID { get; set; }
        [DataMember]
        public string FNA_NAME { get; set; }
    }
}
