using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CustomProperties
{
    /// <summary>
    /// Request body for Custom Char Class Link Master (CustomProperties).
    /// </summary>
    [DataContract]
    public class CustomCharClassLinkMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<CustomCharClassLinkMaster> customCharClassLinkMaster { get; set; }
    }
}
