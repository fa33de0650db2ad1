using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RiskManagement
{
    /// <summary>
    /// Risk Cause Analysi record (RiskManagement).
    /// </summary>
    [DataContract]
    public class RiskCauseAnalysi
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
