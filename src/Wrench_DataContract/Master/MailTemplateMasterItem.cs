using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Mail Template Master Item record (Master).
    /// </summary>
    [DataContract]
    public class MailTemplateMasterItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
