using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// OCustom Char Class Master Item record (Master).
    /// </summary>
    [DataContract]
    public class OCustomCharClassMasterItem
    {
        [DataMember]
        public int? CLASS_ID { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
