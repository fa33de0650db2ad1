/*
 * Describes one mail to send: a header, attachments, and internal and external recipient lists,
 * extending ProcessRequest so its members travel along with these.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using Wrench_DataContract.Utilities;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Mail List record (Mail).
    /// </summary>
    [DataContract]
    public class MailList : ProcessRequest
    {
        [DataMember]
        public List<MailAttachment> mailAttachments { get; set; }
        [DataMember]
        public List<MailExternalUser> mailExternalUsers { get; set; }
        /// <summary>
        /// Each entry has a single header, while recipients and attachments are lists.
        /// </summary>
        [DataMember]
        public MailHeader mailHeader { get; set; }
        [DataMember]
        public List<MailInternalUser> mailInternalUsers { get; set; }
    }
}
