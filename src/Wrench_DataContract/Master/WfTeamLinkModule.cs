using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Team Link Module record (Master).
    /// </summary>
    [DataContract]
    public class WfTeamLinkModule
    {
        [DataMember]
        public int? MODULE_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
