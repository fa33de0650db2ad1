using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Work Flow Design Master (Master).
    /// </summary>
    [DataContract]
    public class WorkFlowDesignMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<WorkFlowDesignMaster> wfDesignMaster { get; set; }
    }
}
