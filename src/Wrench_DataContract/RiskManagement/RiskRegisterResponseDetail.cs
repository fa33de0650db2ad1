using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RiskManagement
{
    /// <summary>
    /// Risk Register Response Detail record (RiskManagement).
    /// </summary>
    [DataContract]
    public class RiskRegisterResponseDetail
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string RISK_RESPONSE { get; set; }
    }
}
