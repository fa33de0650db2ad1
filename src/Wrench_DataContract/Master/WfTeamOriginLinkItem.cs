using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Team Origin Link Item record (Master).
    /// </summary>
    [DataContract]
    public class WfTeamOriginLinkItem
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int ORIGIN_ID { get; set; }
    }
}
