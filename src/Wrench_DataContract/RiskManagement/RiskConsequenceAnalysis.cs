/*
 * Serializable row of RiskDetail.riskConsequenseAnalysis with comments, a nullable
 * RISK_CONSEQUENCE_ANALYSIS_ID and RISK_CONSEQUENCE_ID, and a plain-int OPERATION_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RiskManagement
{
    /// <summary>
    /// Risk Consequence Analysis record (RiskManagement).
    /// </summary>
    [DataContract]
    public class RiskConsequenceAnalysis
    {
        [DataMember]
        public string CONSEQUENCE_ANALYSIS_COMMENTS { get; set; }
        /// <summary>
        /// The FUTURE, NET and WORST consequence values are strings, with the same names and types
        /// that Risk carries at its top level.
        /// </summary>
        [DataMember]
        public string FUTURE_CONSEQUENCE_VALUE { get; set; }
        [DataMember]
        public string NET_CONSEQUENCE_VALUE { get; set; }
        [DataMember]
        public int? RISK_CONSEQUENCE_ANALYSIS_ID { get; set; }
        [DataMember]
        public int? RISK_CONSEQUENCE_ID { get; set; }
        [DataMember]
        public string WORST_CONSEQUENCE_VALUE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
