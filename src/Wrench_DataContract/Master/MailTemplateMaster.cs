/*
 * Combines one MailTemplateHeader with its list of MailTemplateDetail rows and a nullable
 * PROCESS_ID. The header and the list are references and may each be null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Mail Template Master record (Master).
    /// </summary>
    [DataContract]
    public class MailTemplateMaster
    {
        [DataMember]
        public List<MailTemplateDetail> mailTemplateDetails { get; set; }
        [DataMember]
        public MailTemplateHeader mailTemplateHeader { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
