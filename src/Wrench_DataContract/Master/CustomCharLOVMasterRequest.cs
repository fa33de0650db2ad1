using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Custom Char LOVMaster (Master).
    /// </summary>
    [DataContract]
    public class CustomCharLOVMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<CustomCharLOVMaster> customCharLOVMaster { get; set; }
    }
}
