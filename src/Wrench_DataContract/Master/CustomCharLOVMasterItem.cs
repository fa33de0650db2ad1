using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Custom Char LOVMaster Item record (Master).
    /// </summary>
    [DataContract]
    public class CustomCharLOVMasterItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
