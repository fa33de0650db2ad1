/*
 * Data contract for a reschedule request: which task groups to reschedule in a WBS, the date for
 * uncompleted tasks and a bulk-operation log id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WorkBreakdownStructure
{
    /// <summary>
    /// Reschedule Task Details record (WorkBreakdownStructure).
    /// </summary>
    [DataContract]
    public class RescheduleTaskDetails
    {
        [DataMember]
        public int BulkOperationLogId { get; set; }
        /// <summary>
        /// The three bool flags each default to false when omitted.
        /// </summary>
        [DataMember]
        public bool RescheduleFinishDateElapsedTasks { get; set; }
        [DataMember]
        public bool RescheduleFinishDateNotElapsedWIPTasks { get; set; }
        [DataMember]
        public bool RescheduleZeroTasks { get; set; }
        /// <summary>
        /// Not nullable, so an omitted date becomes DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime UncompletedTaskDate { get; set; }
        [DataMember]
        public int WBSId { get; set; }
    }
}
