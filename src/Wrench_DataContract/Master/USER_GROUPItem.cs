using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// USER_GROUPItem record (Master).
    /// </summary>
    [DataContract]
    public class USER_GROUPItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
