using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Convert To Project Time Zone record (Utilities).
    /// </summary>
    [DataContract]
    public class ConvertToProjectTimeZone
    {
        [DataMember]
        public DateTime IN_DATE { get; set; }
        [DataMember]
        public int ORDER_ID { get; set; }
    }
}
