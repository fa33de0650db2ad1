using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CustomProperties
{
    /// <summary>
    /// Class Object Link Master Item record (CustomProperties).
    /// </summary>
    [DataContract]
    public class ClassObjectLinkMasterItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
