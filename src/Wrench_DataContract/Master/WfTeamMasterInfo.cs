/*
 * Workflow team settings: the team id and name, the parent WF_ID and three int? switches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Team Master Info record (Master).
    /// </summary>
    [DataContract]
    public class WfTeamMasterInfo
    {
        /// <summary>
        /// The switches are int?, so null, 0 and any other value are separate states that the
        /// reader must handle.
        /// </summary>
        [DataMember]
        public int? ALL_STAGE_RES_MANDATORY { get; set; }
        [DataMember]
        public int? BYPASS_FIRST_STAGE_ON_START { get; set; }
        [DataMember]
        public int? SHOW_ONLY_ASSIGNED_ORIGINS { get; set; }
        [DataMember]
        public int? WF_ID { get; set; }
        [DataMember]
        public int? WF_TEAM_ID { get; set; }
        [DataMember]
        public string WF_TEAM_NAME { get; set; }
    }
}
