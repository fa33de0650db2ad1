using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RiskManagement
{
    /// <summary>
    /// Risk Consequense Analysi record (RiskManagement).
    /// </summary>
    [DataContract]
    public class RiskConsequenseAnalysi
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
