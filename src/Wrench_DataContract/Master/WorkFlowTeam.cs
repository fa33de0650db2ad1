/*
 * Groups one team's name, nullable sequence id and plant id with seven lists of related group,
 * user and link records.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Work Flow Team record (Master).
    /// </summary>
    [DataContract]
    public class WorkFlowTeam
    {
        /// <summary>
        /// None of the seven lists is initialized, so any list the sender leaves out arrives as
        /// null, not empty; check each before iterating.
        /// </summary>
        [DataMember]
        public List<WfTeamCustMailGroups> wfTeamCustMailGroups { get; set; }
        [DataMember]
        public List<WfTeamCustMailUsers> wfTeamCustMailUsers { get; set; }
        [DataMember]
        public List<WfTeamEscalGroups> wfTeamEscalGroups { get; set; }
        [DataMember]
        public List<WfTeamEscalUsers> wfTeamEscalUsers { get; set; }
        [DataMember]
        public List<WfTeamOrgLinks> wfTeamOrgLinks { get; set; }
        [DataMember]
        public List<WfTeamResGroups> wfTeamResGroups { get; set; }
        [DataMember]
        public List<WfTeamResUsers> wfTeamResUsers { get; set; }
        [DataMember]
        public int? TEAM_SEQ_ID { get; set; }
        [DataMember]
        public string TEAM_NAME { get; set; }
        [DataMember]
        public int? PLANT_ID { get; set; }
    }
}
