using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Smtp Server record (Mail).
    /// </summary>
    [DataContract]
    public class SmtpServer
    {
        [DataMember]
        public string AccountName { get; set; }
        [DataMember]
        public string AuthMethods { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public string Port { get; set; }
        [DataMember]
        public string SmtpOptions { get; set; }
        [DataMember]
        public string SslMode { get; set; }
    }
}
