using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Team Cust Mail Groups record (Master).
    /// </summary>
    [DataContract]
    public class WfTeamCustMailGroups
    {
        [DataMember]
        public int GROUP_CODE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
