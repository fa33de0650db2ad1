using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// One stored SMTP setting of the system (the server, its port and the account that sends).
    /// </summary>
    [DataContract]
    public class SMTPMailSetting
    {
        [DataMember] public string SMTP_SERVER { get; set; }
        /// <summary>The port of the SMTP server (0 or less: the client's default).</summary>
        [DataMember] public int OBJECT_INFO_ID { get; set; }
        [DataMember] public string EMAIL_ADDRESS { get; set; }
        [DataMember] public string PASSWORD { get; set; }
        /// <summary>1 when the server authenticates by itself (no account login).</summary>
        [DataMember] public int AUTHENTICATE_SERVER { get; set; }
    }
}
