/*
 * Pairs reply content text with the action mail entries it relates to; either may be null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Mail Reply Info record (Mail).
    /// </summary>
    [DataContract]
    public class MailReplyInfo
    {
        [DataMember]
        public List<ActionMailList> actionMailList { get; set; }
        [DataMember]
        public string content { get; set; }
    }
}
