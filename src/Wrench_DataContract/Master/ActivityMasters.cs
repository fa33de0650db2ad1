using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Activity Masters record (Master).
    /// </summary>
    [DataContract]
    public class ActivityMasters
    {
        [DataMember]
        public List<ActivityDiscplineItem> activityDiscpline { get; set; }
        [DataMember]
        public ActivityMasterHeader activityMasterHeader { get; set; }
        [DataMember]
        public List<ActivityProjectType> activityProjectTypes { get; set; }
        [DataMember]
        public List<ActivityWorkflowItem> activityWorkflow { get; set; }
        [DataMember]
        public List<SubActivityDetail> subActivityDetails { get; set; }
    }
}
