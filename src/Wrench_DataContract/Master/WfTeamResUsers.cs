using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Team Res Users record (Master).
    /// </summary>
    [DataContract]
    public class WfTeamResUsers
    {
        [DataMember]
        public int USER_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
