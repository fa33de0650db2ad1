/*
 * Holds an SMTP server's name, port, SSL mode and the account to send with as a serializable
 * contract. AUTHENTICATION_REQUIRED and SSL_MODE are plain integers, so the type does not fix
 * their allowed values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Smtp record (Mail).
    /// </summary>
    [DataContract]
    public class Smtp
    {
        [DataMember]
        public string AUTHENTICATION_EMAIL_ID { get; set; }
        [DataMember]
        public string AUTHENTICATION_EMAIL_PWD { get; set; }
        [DataMember]
        public int AUTHENTICATION_REQUIRED { get; set; }
        [DataMember]
        public int SMTP_PORT { get; set; }
        [DataMember]
        public string SMTP_SERVER_NAME { get; set; }
        [DataMember]
        public int SSL_MODE { get; set; }
    }
}
