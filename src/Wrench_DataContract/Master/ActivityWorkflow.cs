/*
 * Describes one workflow stage of an activity for a plant and project type: the stage, its team
 * and workflow ids, its name, its position and an active flag.
 */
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
        [DataMember]
        public int WF_ID { get; set; }
        [DataMember]
        public int PLANT_ID { get; set; }
        [DataMember]
        public int PROJ_TYPE_ID { get; set; }
        [DataMember]
        public string STAGE_NAME { get; set; }
        /// <summary>
        /// The contract itself neither sorts nor checks these positions.
        /// </summary>
        [DataMember]
        public int STAGE_SEQUENCE { get; set; }
        [DataMember]
        public int IS_ACTIVE { get; set; }
    }
}
