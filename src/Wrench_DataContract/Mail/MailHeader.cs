using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Mail Header record (Mail).
    /// </summary>
    [DataContract]
    public class MailHeader
    {
        [DataMember]
        public Dictionary<string, List<string>> ADDITIONAL_INFORMATION { get; set; }
        [DataMember]
        public int? CONTENT_TYPE { get; set; }
        [DataMember]
        public int EXT_MAIL_TYPE { get; set; }
        [DataMember]
        public string MESSAGE { get; set; }
        [DataMember]
        public List<int> OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public string SUBJECT { get; set; }
        [DataMember]
        public List<int> SUB_OBJECT_ID { get; set; }
        [DataMember]
        public int? SUB_OPERATION_ID { get; set; }
    }
}
