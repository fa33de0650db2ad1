using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Team Cust Mail Res User Item record (Master).
    /// </summary>
    [DataContract]
    public class WfTeamCustMailResUserItem
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
    }
}
