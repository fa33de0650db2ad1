/*
 * Serializable aggregate of one Risk with its lists of RiskActionDetail bundles, cause and
 * consequence analyses, RiskObjects, RiskRegisterResponseDetails and Utilities.LogDetails entries.
 * Log entries appear both here and inside each RiskActionDetail. Any member left out of a message
 * deserializes as null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RiskManagement
{
    /// <summary>
    /// Risk Detail record (RiskManagement).
    /// </summary>
    [DataContract]
    public class RiskDetail
    {
        [DataMember]
        public List<Wrench_DataContract.Utilities.LogDetails> liLogDetails { get; set; }
        [DataMember]
        public Risk risk { get; set; }
        [DataMember]
        public List<RiskActionDetail> riskActionDetails { get; set; }
        [DataMember]
        public List<RiskCauseAnalysis> riskCauseAnalysis { get; set; }
        [DataMember]
        public List<RiskConsequenceAnalysis> riskConsequenseAnalysis { get; set; }
        [DataMember]
        public List<RiskObjects> riskObjects { get; set; }
        [DataMember]
        public List<RiskRegisterResponseDetails> riskRegisterResponseDetails { get; set; }
    }
}
