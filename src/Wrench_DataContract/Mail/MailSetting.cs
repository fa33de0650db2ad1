/*
 * Mail switches for one operation: internal, external and SMS enablement and subject-prefix use as
 * strings, link switches as nullable ints, plus a subject and an immediate-send flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Mail Setting record (Mail).
    /// </summary>
    [DataContract]
    public class MailSetting
    {
        [DataMember]
        public string ENABLE_EXT_MAIL { get; set; }
        [DataMember]
        public string ENABLE_INT_MAIL { get; set; }
        [DataMember]
        public int? ENABLE_LINK_IN_EXT_MAIL { get; set; }
        [DataMember]
        public int? ENABLE_LINK_IN_INT_MAIL { get; set; }
        [DataMember]
        public string ENABLE_SMS { get; set; }
        [DataMember]
        public string ENABLE_SUBJECT_PREFIX { get; set; }
        [DataMember]
        public string IMMEDIATE_EXT_MAIL_REQD { get; set; }
        /// <summary>
        /// MAIL_OPERATION_ID and OPERATION_ID are separate required ints, and both read 0 if
        /// omitted.
        /// </summary>
        [DataMember]
        public int MAIL_OPERATION_ID { get; set; }
        [DataMember]
        public string MAIL_SUBJECT { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
