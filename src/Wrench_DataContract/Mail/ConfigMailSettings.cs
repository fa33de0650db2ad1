/*
 * Groups one process's mail settings with a subject prefix; PROCESS_ID is nullable, so settings
 * can be sent without a process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Config Mail Settings record (Mail).
    /// </summary>
    [DataContract]
    public class ConfigMailSettings
    {
        [DataMember]
        public string SUBJECT_PREFIX { get; set; }
        [DataMember]
        public List<MailSetting> mailSettings { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
