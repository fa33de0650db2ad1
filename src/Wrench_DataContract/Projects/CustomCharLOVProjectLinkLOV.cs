using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Projects
{
    /// <summary>
    /// Custom Char LOVProject Link LOV record (Projects).
    /// </summary>
    [DataContract]
    public class CustomCharLOVProjectLinkLOV
    {
        [DataMember]
        public int? LOV_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
