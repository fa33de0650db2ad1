/*
 * Groups batch recipients in a sorted set with a list of internal mail identifier strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Batch Mail record (Mail).
    /// </summary>
    [DataContract]
    public class BatchMail
    {
        /// <summary>
        /// A SortedSet keeps recipients ordered by its comparer and keeps only one of any items
        /// that compare equal.
        /// </summary>
        [DataMember]
        public SortedSet<Wrench_DataContract.Mail.BatchMailRecipient> BatchMailRecipients { get; set; }
        [DataMember]
        public List<string> InternalMailIds { get; set; }
    }
}
