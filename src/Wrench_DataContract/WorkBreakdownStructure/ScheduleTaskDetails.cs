/*
 * Data contract for one scheduled task: ids, parent, ordering number, duration, constraint,
 * forecast and actual dates, links and flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WorkBreakdownStructure
{
    /// <summary>
    /// Schedule Task Details record (WorkBreakdownStructure).
    /// </summary>
    [DataContract]
    public class ScheduleTaskDetails
    {
        /// <summary>
        /// The four actual and forecast dates and ConstraintDate are nullable, so an unset date
        /// stays null.
        /// </summary>
        [DataMember]
        public DateTime? ActualFinishDate { get; set; }
        [DataMember]
        public DateTime? ActualStartDate { get; set; }
        /// <summary>
        /// Decimal, so fractional durations keep their exact base-10 value.
        /// </summary>
        [DataMember]
        public decimal BudgetedDuration { get; set; }
        [DataMember]
        public DateTime? ConstraintDate { get; set; }
        [DataMember]
        public string ConstraintType { get; set; }
        [DataMember]
        public DateTime? ForecastFinishDate { get; set; }
        [DataMember]
        public DateTime? ForecastStartDate { get; set; }
        /// <summary>
        /// An int here while IsSummary is a string, so the two flags carry different wire types.
        /// </summary>
        [DataMember]
        public int IsInactive { get; set; }
        [DataMember]
        public string IsSummary { get; set; }
        /// <summary>
        /// Not nullable; a task sent without a parent reads 0.
        /// </summary>
        [DataMember]
        public int ParentTaskId { get; set; }
        /// <summary>
        /// Predecessors and Successors travel as single strings, not lists.
        /// </summary>
        [DataMember]
        public string Predecessors { get; set; }
        [DataMember]
        public int SLNO { get; set; }
        [DataMember]
        public string Successors { get; set; }
        [DataMember]
        public int TaskId { get; set; }
    }
}
