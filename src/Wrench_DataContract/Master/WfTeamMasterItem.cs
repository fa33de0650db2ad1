using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Team Master Item record (Master).
    /// </summary>
    [DataContract]
    public class WfTeamMasterItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
