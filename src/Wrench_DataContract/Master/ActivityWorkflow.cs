using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Activity Workflow record (Master).
    /// </summary>
    [DataContract]
    public class ActivityWorkflow
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int STAGE_ID { get; set; }
        [DataMember]
        public int WF_TEAM_ID { get; set; }
    }
}
