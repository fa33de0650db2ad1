/*
 * Identifies an attached document by IDOC_ID and revision number, together with a DOC_ASSODOC
 * value; all are non-nullable ints that default to 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Mail Attachment record (Mail).
    /// </summary>
    [DataContract]
    public class MailAttachment
    {
        [DataMember]
        public int DOC_ASSODOC { get; set; }
        [DataMember]
        public int IDOC_ID { get; set; }
        [DataMember]
        public int REV_NO { get; set; }
    }
}
