/*
 * Describes one internal recipient by user identifier and name, role code, process identifier and
 * mail mode, plus an EXTERNAL_EMAIL_ID string. The ints default to 0 when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Mail Internal User record (Mail).
    /// </summary>
    [DataContract]
    public class MailInternalUser
    {
        [DataMember]
        public string EXTERNAL_EMAIL_ID { get; set; }
        [DataMember]
        public int MAIL_MODE { get; set; }
        [DataMember]
        public int PROCESS_ID { get; set; }
        [DataMember]
        public string ROLE_CODE { get; set; }
        [DataMember]
        public int USER_ID { get; set; }
        [DataMember]
        public string USER_NAME { get; set; }
    }
}
