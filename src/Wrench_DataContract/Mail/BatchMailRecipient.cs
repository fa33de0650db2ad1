/*
 * Names one batch recipient by login name, with MAIL_TO as an int that deserializes to 0 when
 * omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Batch Mail Recipient record (Mail).
    /// </summary>
    [DataContract]
    public class BatchMailRecipient
    {
        [DataMember]
        public string LOGIN_NAME { get; set; }
        [DataMember]
        public int MAIL_TO { get; set; }
    }
}
