using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Risk Consequence Master Item record (Master).
    /// </summary>
    [DataContract]
    public class RiskConsequenceMasterItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public int RISK_CONSEQUENCE_ID { get; set; }
    }
}
