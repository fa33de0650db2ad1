using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Projects
{
    /// <summary>
    /// Custom Char LOVProject Link Master Item record (Projects).
    /// </summary>
    [DataContract]
    public class CustomCharLOVProjectLinkMasterItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
