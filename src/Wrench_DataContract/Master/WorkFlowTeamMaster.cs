/*
 * Bundles a team master's info record, its module links, stage details and stage-link details with
 * an optional PROCESS_ID; WorkFlowTeamMasterRequest sends a list of these with a Token.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Work Flow Team Master record (Master).
    /// </summary>
    [DataContract]
    public class WorkFlowTeamMaster
    {
        /// <summary>
        /// Uninitialized list; an absent value stays null.
        /// </summary>
        [DataMember]
        public List<WfTeamLinkModule> wfTeamLinkModules { get; set; }
        [DataMember]
        public WfTeamMasterInfo wfTeamMasterInfo { get; set; }
        [DataMember]
        public List<WfTeamStageDetail> wfTeamStageDetails { get; set; }
        [DataMember]
        public List<WfTeamStageLinkDetail> wfTeamStageLinkDetails { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
