using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Request body for Mail (Mail).
    /// </summary>
    [DataContract]
    public class MailRequest
    {
        [DataMember]
        public List<MailList> mailList { get; set; }
    }
}
