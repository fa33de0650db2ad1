using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Team Res Groups record (Master).
    /// </summary>
    [DataContract]
    public class WfTeamResGroups
    {
        [DataMember]
        public int GROUP_CODE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
