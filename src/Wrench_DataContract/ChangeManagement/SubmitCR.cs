/*
 * Submits a CR on a process with one set of workflow details and a list of workflow resources.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// Submit CR record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class SubmitCR
    {
        [DataMember]
        public int CR_ID { get; set; }
        [DataMember]
        public int PROCESS_ID { get; set; }
        [DataMember]
        public SubmitWFDetails submitWFDetails { get; set; }
        /// <summary>
        /// Each resource in this list names its own stage and user.
        /// </summary>
        [DataMember]
        public List<SubmitWFResource> submitWFResources { get; set; }
    }
}
