/*
 * User counterpart of WfTeamResGroup, held in WfTeamStageDetail.wfTeamResUsers, with the same
 * SEQUENCE, LOCK_SEQUENCE, SEND_MAIL and USER_TYPE members.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Team Res User record (Master).
    /// </summary>
    [DataContract]
    public class WfTeamResUser
    {
        [DataMember]
        public int? LOCK_SEQUENCE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? SEND_MAIL { get; set; }
        [DataMember]
        public int? SEQUENCE { get; set; }
        /// <summary>
        /// USER_ID is int? here but a plain int in WfTeamResUsers.
        /// </summary>
        [DataMember]
        public int? USER_ID { get; set; }
        [DataMember]
        public int? USER_TYPE { get; set; }
    }
}
