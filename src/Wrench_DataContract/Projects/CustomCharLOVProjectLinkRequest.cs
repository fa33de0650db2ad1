using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Projects
{
    /// <summary>
    /// Request body for Custom Char LOVProject Link (Projects).
    /// </summary>
    [DataContract]
    public class CustomCharLOVProjectLinkRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<CustomCharLOVProjectLink> customCharLOVProjectLinkMaster { get; set; }
    }
}
