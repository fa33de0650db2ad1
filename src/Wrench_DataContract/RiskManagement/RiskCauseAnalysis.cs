/*
 * Serializable row of RiskDetail.riskCauseAnalysis holding CAUSE_ANALYSIS_COMMENTS text, the
 * nullable RISK_CAUSE_ANALYSIS_ID and RISK_CAUSE_ID, and a plain-int OPERATION_ID that reads 0
 * when left out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RiskManagement
{
    /// <summary>
    /// Risk Cause Analysis record (RiskManagement).
    /// </summary>
    [DataContract]
    public class RiskCauseAnalysis
    {
        [DataMember]
        public string CAUSE_ANALYSIS_COMMENTS { get; set; }
        [DataMember]
        public int? RISK_CAUSE_ANALYSIS_ID { get; set; }
        [DataMember]
        public int? RISK_CAUSE_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
