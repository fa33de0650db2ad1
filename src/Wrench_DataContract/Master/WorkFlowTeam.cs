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
        [DataMember]
        public WfTeamCustMailGroups wfTeamCustMailGroups { get; set; }
        [DataMember]
        public WfTeamCustMailUsers wfTeamCustMailUsers { get; set; }
        [DataMember]
        public WfTeamEscalGroups wfTeamEscalGroups { get; set; }
        [DataMember]
        public WfTeamEscalUsers wfTeamEscalUsers { get; set; }
        [DataMember]
        public WfTeamOrgLinks wfTeamOrgLinks { get; set; }
        [DataMember]
        public WfTeamResGroups wfTeamResGroups { get; set; }
        [DataMember]
        public WfTeamResUsers wfTeamResUsers { get; set; }
    }
}
