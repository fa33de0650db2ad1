/*
 * Describes one link between stages, with source and destination stage ids of the same int? type
 * as STAGE_ID in WorkFlowDesignStageDetails, plus text, a type and a drop percentage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Work Flow Design Stage Link Details record (Master).
    /// </summary>
    [DataContract]
    public class WorkFlowDesignStageLinkDetails
    {
        [DataMember]
        public int? DESTINATION_STAGE_ID { get; set; }
        [DataMember]
        public decimal? DROP_PERCENTAGE { get; set; }
        [DataMember]
        public int? LINK_ID { get; set; }
        [DataMember]
        public string LINK_TEXT { get; set; }
        [DataMember]
        public int? LINK_TYPE { get; set; }
        /// <summary>
        /// The only non-nullable member, so a missing value deserializes as 0.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? SOURCE_STAGE_ID { get; set; }
    }
}
