using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Risk Consequence Master (Master).
    /// </summary>
    [DataContract]
    public class RiskConsequenceMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<RiskConsequenceMaster> riskConsequenceMaster { get; set; }
    }
}
