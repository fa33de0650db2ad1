using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Get Template Mapping Data record (Utilities).
    /// </summary>
    [DataContract]
    public class GetTemplateMappingData
    {
        [DataMember]
        public int OBJECT_ID { get; set; }
        [DataMember]
        public int TEMPLATE_ID { get; set; }
    }
}
