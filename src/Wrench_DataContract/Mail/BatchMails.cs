/*
 * Maps a string key to each BatchMail. Keys are unique and are compared case-sensitively by the
 * default dictionary comparer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Batch Mails record (Mail).
    /// </summary>
    [DataContract]
    public class BatchMails
    {
        [DataMember]
        public Dictionary<string, BatchMail> BatchMailDetails { get; set; }
    }
}
