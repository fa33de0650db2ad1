using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Type Master (Master).
    /// </summary>
    [DataContract]
    public class TypeMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<TypeMasters> typeMasters { get; set; }
    }
}
