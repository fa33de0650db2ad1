using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Mail Internal User Item record (Document).
    /// </summary>
    [DataContract]
    public class MailInternalUserItem
    {
        [DataMember]
        public int MAIL_MODE { get; set; }
        [DataMember]
        public int USER_ID { get; set; }
    }
}
