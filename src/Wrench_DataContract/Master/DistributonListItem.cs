using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Distributon List Item record (Master).
    /// </summary>
    [DataContract]
    public class DistributonListItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
