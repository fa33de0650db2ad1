/*
 * Serializable batch mail record: a list of mail ids together with a single subject and message
 * text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Workflow
{
    /// <summary>
    /// Batch Mail Header record (Workflow).
    /// </summary>
    [DataContract]
    public class BatchMailHeader
    {
        /// <summary>
        /// Null until set; nothing here creates the list.
        /// </summary>
        [DataMember]
        public List<int> mailIds { get; set; }
        [DataMember]
        public string message { get; set; }
        [DataMember]
        public string subject { get; set; }
    }
}
