/*
 * Bundles one batch mail's id, the ids of its mails, a subject, a message and keyed extra values
 * into one serializable request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Update Batch Mail record (Mail).
    /// </summary>
    [DataContract]
    public class UpdateBatchMail
    {
        /// <summary>
        /// Keys map to lists, so one key can carry several values.
        /// </summary>
        [DataMember]
        public Dictionary<string, List<string>> AdditionalInformation { get; set; }
        [DataMember]
        public int batchMailId { get; set; }
        [DataMember]
        public List<int> mailIds { get; set; }
        [DataMember]
        public string message { get; set; }
        [DataMember]
        public string subject { get; set; }
    }
}
