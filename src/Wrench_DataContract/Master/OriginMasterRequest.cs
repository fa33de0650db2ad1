using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Origin Master (Master).
    /// </summary>
    [DataContract]
    public class OriginMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<OriginMaster> originMaster { get; set; }
    }
}
