/*
 * Holds one stage category: a nullable code, its name and an active flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Work Flow Design Stage Category record (Master).
    /// </summary>
    [DataContract]
    public class WorkFlowDesignStageCategory
    {
        [DataMember]
        public int? CATEGORY_CODE { get; set; }
        [DataMember]
        public string CATEGORY_NAME { get; set; }
        /// <summary>
        /// An int, not a bool, so any integer is accepted; nothing here limits it to 0 or 1.
        /// </summary>
        [DataMember]
        public int IS_ACTIVE { get; set; }
    }
}
