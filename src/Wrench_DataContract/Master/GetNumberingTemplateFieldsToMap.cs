using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Get Numbering Template Fields To Map record (Master).
    /// </summary>
    [DataContract]
    public class GetNumberingTemplateFieldsToMap
    {
        [DataMember]
        public int? ModuleID { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
