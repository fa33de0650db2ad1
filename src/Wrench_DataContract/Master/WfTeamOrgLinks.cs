using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Team Org Links record (Master).
    /// </summary>
    [DataContract]
    public class WfTeamOrgLinks
    {
        [DataMember]
        public int ORIGIN_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
