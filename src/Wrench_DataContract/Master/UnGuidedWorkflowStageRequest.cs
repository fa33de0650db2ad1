using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Un Guided Workflow Stage (Master).
    /// </summary>
    [DataContract]
    public class UnGuidedWorkflowStageRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<UnGuidedWorkflowStage> unGuidedWorkflowStages { get; set; }
    }
}
