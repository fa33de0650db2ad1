using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Distribution List Trans Or Submittal Type record (Master).
    /// </summary>
    [DataContract]
    public class DistributionListTransOrSubmittalType
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int TRANS_TYPE_ID { get; set; }
    }
}
