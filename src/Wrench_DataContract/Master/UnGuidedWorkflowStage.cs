/*
 * Names one stage by STAGE_ID and STAGE_NAME, with a nullable PROCESS_ID;
 * UnGuidedWorkflowStageRequest sends a list of these with a Token.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Un Guided Workflow Stage record (Master).
    /// </summary>
    [DataContract]
    public class UnGuidedWorkflowStage
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public int? STAGE_ID { get; set; }
        [DataMember]
        public string STAGE_NAME { get; set; }
    }
}
