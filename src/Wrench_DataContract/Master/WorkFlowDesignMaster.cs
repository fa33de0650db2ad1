/*
 * Bundles one design's info record, its stage list and its stage-link list with an optional
 * PROCESS_ID, so a whole design travels as one object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Work Flow Design Master record (Master).
    /// </summary>
    [DataContract]
    public class WorkFlowDesignMaster
    {
        [DataMember]
        public WorkFlowDesignMasterInfo wfMasterInfo { get; set; }
        /// <summary>
        /// These lists have no initializer, so they deserialize as null when absent; check for null
        /// before iterating.
        /// </summary>
        [DataMember]
        public List<WorkFlowDesignStageDetails> wfStageDetails { get; set; }
        [DataMember]
        public List<WorkFlowDesignStageLinkDetails> wfStageLinkDetails { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
