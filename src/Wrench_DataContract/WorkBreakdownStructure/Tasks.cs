/*
 * Serializable wrapper around a single TaskDetail, which stays null until set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WorkBreakdownStructure
{
    /// <summary>
    /// Tasks record (WorkBreakdownStructure).
    /// </summary>
    [DataContract]
    public class Tasks
    {
        [DataMember]
        public TaskDetail taskDetail { get; set; }
    }
}
