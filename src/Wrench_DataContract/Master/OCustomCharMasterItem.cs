using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// OCustom Char Master Item record (Master).
    /// </summary>
    [DataContract]
    public class OCustomCharMasterItem
    {
        [DataMember]
        public int? CHAR_ID { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
