using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Custom Char Class Master (Master).
    /// </summary>
    [DataContract]
    public class CustomCharClassMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<CustomCharClassMaster> oCustomCharClassMaster { get; set; }
    }
}
