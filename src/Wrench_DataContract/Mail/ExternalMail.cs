/*
 * Describes an outgoing mail by identifier, with a read-receipt setting stored as an int and
 * nested OAuth and SMTP settings, either of which may be null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// External Mail record (Mail).
    /// </summary>
    [DataContract]
    public class ExternalMail
    {
        [DataMember]
        public int MAIL_ID { get; set; }
        [DataMember]
        public OAuth OAuth { get; set; }
        [DataMember]
        public int READ_RECEIPT_REQUIRED { get; set; }
        [DataMember]
        public Smtp SMTP { get; set; }
    }
}
