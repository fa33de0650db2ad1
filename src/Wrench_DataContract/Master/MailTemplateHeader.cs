/*
 * Header of a mail template, holding code, description, subject and HEADER_MESSAGE text plus
 * integer ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Mail Template Header record (Master).
    /// </summary>
    [DataContract]
    public class MailTemplateHeader
    {
        [DataMember]
        public string HEADER_MESSAGE { get; set; }
        /// <summary>
        /// OBJECT_TYPE is non-nullable and becomes 0 when absent, while OPERATION_ID and
        /// TEMPLATE_ID may be null.
        /// </summary>
        [DataMember]
        public int OBJECT_TYPE { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public string SUBJECT { get; set; }
        [DataMember]
        public string TEMPLATE_CODE { get; set; }
        [DataMember]
        public string TEMPLATE_DESCRIPTION { get; set; }
        [DataMember]
        public int? TEMPLATE_ID { get; set; }
    }
}
