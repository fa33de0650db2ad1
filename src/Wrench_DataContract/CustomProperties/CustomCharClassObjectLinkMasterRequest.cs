using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CustomProperties
{
    /// <summary>
    /// Request body for Custom Char Class Object Link Master (CustomProperties).
    /// </summary>
    [DataContract]
    public class CustomCharClassObjectLinkMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<CustomCharClassObjectLinkMaster> classObjectLinkMaster { get; set; }
    }
}
