using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Work Flow Team Master (Master).
    /// </summary>
    [DataContract]
    public class WorkFlowTeamMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<WorkFlowTeamMaster> wfTeamMaster { get; set; }
    }
}
