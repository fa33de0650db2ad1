using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Mail External User Item record (Document).
    /// </summary>
    [DataContract]
    public class MailExternalUserItem
    {
        [DataMember]
        public string EXTERNAL_EMAIL_ID { get; set; }
        [DataMember]
        public int MAIL_MODE { get; set; }
    }
}
