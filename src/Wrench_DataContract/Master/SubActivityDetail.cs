using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Sub Activity Detail record (Master).
    /// </summary>
    [DataContract]
    public class SubActivityDetail
    {
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public string SUB_ACTIVITY_DESCRIPTION { get; set; }
        [DataMember]
        public int? SUB_ACTIVITY_ID { get; set; }
    }
}
