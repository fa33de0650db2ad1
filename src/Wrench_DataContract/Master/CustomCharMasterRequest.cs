using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Custom Char Master (Master).
    /// </summary>
    [DataContract]
    public class CustomCharMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<CustomCharMaster> oCustomCharMaster { get; set; }
    }
}
