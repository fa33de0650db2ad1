/*
 * Holds one external recipient address and a MAIL_MODE int, which defaults to 0 when the sender
 * leaves it out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Mail External User record (Mail).
    /// </summary>
    [DataContract]
    public class MailExternalUser
    {
        [DataMember]
        public string EXTERNAL_EMAIL_ID { get; set; }
        [DataMember]
        public int MAIL_MODE { get; set; }
    }
}
