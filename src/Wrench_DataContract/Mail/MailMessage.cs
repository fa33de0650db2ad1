using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Mail Message record (Mail).
    /// </summary>
    [DataContract]
    public class MailMessage
    {
        [DataMember]
        public string ConfirmRead { get; set; }
        [DataMember]
        public string From { get; set; }
        [DataMember]
        public Dictionary<string, string> Headers { get; set; }
        [DataMember]
        public string Subject { get; set; }
        [DataMember]
        public To To { get; set; }
    }
}
