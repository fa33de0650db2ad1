using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Team Cust Mail Res Group Item record (Master).
    /// </summary>
    [DataContract]
    public class WfTeamCustMailResGroupItem
    {
        [DataMember]
        public string GROUP_CODE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
