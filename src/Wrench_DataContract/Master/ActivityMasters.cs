/*
 * Groups one activity's header with its lists of disciplines, project types, workflow stages and
 * sub-activities, so a whole activity travels as one graph. A list left out of the payload
 * deserializes as null.
 */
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
        public List<ActivityDiscplines> activityDiscpline { get; set; }
        [DataMember]
        public ActivityMasterHeader activityMasterHeader { get; set; }
        [DataMember]
        public List<ActivityProjectTypes> activityProjectTypes { get; set; }
        [DataMember]
        public List<ActivityWorkflow> activityWorkflow { get; set; }
        [DataMember]
        public List<SubActivityDetails> subActivityDetails { get; set; }
    }
}
