/*
 * Ties a plain int SESSION_ID to two user lists. One holds external users from the Mail namespace;
 * the other holds MailInternalUserItem entries, each with an int USER_ID and an int MAIL_MODE.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Live Commenting Notification Item record (Document).
    /// </summary>
    [DataContract]
    public class LiveCommentingNotificationItem
    {
        [DataMember]
        public List<Wrench_DataContract.Mail.MailExternalUser> MailExternalUser { get; set; }
        [DataMember]
        public List<MailInternalUserItem> MailInternalUser { get; set; }
        [DataMember]
        public int SESSION_ID { get; set; }
    }
}
