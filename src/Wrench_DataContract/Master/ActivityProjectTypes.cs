using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Activity Project Types record (Master).
    /// </summary>
    [DataContract]
    public class ActivityProjectTypes
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int ORDER_TYPE_ID { get; set; }
    }
}
