using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Template Header record (Master).
    /// </summary>
    [DataContract]
    public class TemplateHeader
    {
        [DataMember]
        public string TEMPLATE_FILE_URL { get; set; }
        [DataMember]
        public int TEMPLATE_ID { get; set; }
    }
}
