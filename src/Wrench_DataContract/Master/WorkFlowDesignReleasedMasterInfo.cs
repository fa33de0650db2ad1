using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Work Flow Design Released Master Info record (Master).
    /// </summary>
    [DataContract]
    public class WorkFlowDesignReleasedMasterInfo
    {
        [DataMember]
        public int? WF_ID { get; set; }
        [DataMember]
        public int? ZOOM_PIXEL { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
