using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Risk Category Master (Master).
    /// </summary>
    [DataContract]
    public class RiskCategoryMasterRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<RiskCategoryMaster> riskCategoryMaster { get; set; }
    }
}
