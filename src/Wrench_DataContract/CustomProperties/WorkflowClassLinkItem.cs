using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CustomProperties
{
    /// <summary>
    /// Workflow Class Link Item record (CustomProperties).
    /// </summary>
    [DataContract]
    public class WorkflowClassLinkItem
    {
        [DataMember]
        public int CHAR_ID { get; set; }
        [DataMember]
        public string IS_MANDATORY { get; set; }
        [DataMember]
        public int STAGE_ID { get; set; }
        [DataMember]
        public int WF_ID { get; set; }
        [DataMember]
        public int WF_TEAM_ID { get; set; }
    }
}
