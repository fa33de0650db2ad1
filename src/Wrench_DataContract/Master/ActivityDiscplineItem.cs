using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Activity Discpline Item record (Master).
    /// </summary>
    [DataContract]
    public class ActivityDiscplineItem
    {
        [DataMember]
        public string DISCPLINE_CODE { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
    }
}
