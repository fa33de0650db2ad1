/*
 * Serializable record of one change to a task, giving the field's name with its old and new
 * values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WorkBreakdownStructure
{
    /// <summary>
    /// Task To Update record (WorkBreakdownStructure).
    /// </summary>
    [DataContract]
    public class TaskToUpdate
    {
        [DataMember]
        public string FieldName { get; set; }
        /// <summary>
        /// Typed as object so one record type can carry a value of any field's type; readers have
        /// to cast it back.
        /// </summary>
        [DataMember]
        public object NewValue { get; set; }
        [DataMember]
        public object OldValue { get; set; }
        [DataMember]
        public int TaskId { get; set; }
    }
}
