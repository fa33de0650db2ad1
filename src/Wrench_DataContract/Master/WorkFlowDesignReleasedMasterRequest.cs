using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Work Flow Design Released Master (Master).
    /// </summary>
    [DataContract]
    public class WorkFlowDesignReleasedMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<WorkFlowDesignReleasedMasterInfo> workFlowDesignReleasedMasterInfo { get; set; }
    }
}
