using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Template Master Item record (Master).
    /// </summary>
    [DataContract]
    public class TemplateMasterItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public TemplateHeader templateHeader { get; set; }
    }
}
