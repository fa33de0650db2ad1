/*
 * Serializable row of RiskDetail.riskRegisterResponseDetails carrying RISK_RESPONSE text, a
 * nullable RISK_REGISTER_RESPONSE_ID and a plain-int OPERATION_ID, which reads 0 rather than null
 * when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RiskManagement
{
    /// <summary>
    /// Risk Register Response Details record (RiskManagement).
    /// </summary>
    [DataContract]
    public class RiskRegisterResponseDetails
    {
        [DataMember]
        public int? RISK_REGISTER_RESPONSE_ID { get; set; }
        [DataMember]
        public string RISK_RESPONSE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
