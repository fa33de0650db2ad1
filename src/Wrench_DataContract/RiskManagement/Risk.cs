/*
 * Serializable risk record nested as RiskDetail.risk. Its ids, RISK_OWNER, RISK_APPROACH and SL_NO
 * are nullable ints, and RISK_DUE_DATE is a nullable DateTime. The score values are stored as
 * given; nothing here computes them from the probabilities.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RiskManagement
{
    /// <summary>
    /// Risk record (RiskManagement).
    /// </summary>
    [DataContract]
    public class Risk
    {
        /// <summary>
        /// ADD_AS_CLOSED is an int?, the same as the member of that name in RiskAction.
        /// </summary>
        [DataMember]
        public int? ADD_AS_CLOSED { get; set; }
        /// <summary>
        /// Three groups share one shape, for FUTURE, NET and WORST: a *_CONSEQUENCE_VALUE string, a
        /// *_PROBABILITY_VALUE decimal? and a *_SCORE_VALUE string. RiskConsequenceAnalysis repeats
        /// the three consequence strings.
        /// </summary>
        [DataMember]
        public string FUTURE_CONSEQUENCE_VALUE { get; set; }
        [DataMember]
        public decimal? FUTURE_PROBABILITY_VALUE { get; set; }
        [DataMember]
        public string FUTURE_SCORE_VALUE { get; set; }
        [DataMember]
        public string NET_CONSEQUENCE_VALUE { get; set; }
        [DataMember]
        public decimal? NET_PROBABILITY_VALUE { get; set; }
        [DataMember]
        public string NET_SCORE_VALUE { get; set; }
        [DataMember]
        public int? RISK_APPROACH { get; set; }
        [DataMember]
        public int? RISK_CATEGORY_ID { get; set; }
        [DataMember]
        public string RISK_DESC { get; set; }
        [DataMember]
        public DateTime? RISK_DUE_DATE { get; set; }
        [DataMember]
        public int? RISK_ID { get; set; }
        [DataMember]
        public string RISK_NAME { get; set; }
        [DataMember]
        public string RISK_NUMBER { get; set; }
        [DataMember]
        public int? RISK_OWNER { get; set; }
        [DataMember]
        public int? RISK_REGISTER_ID { get; set; }
        [DataMember]
        public string RISK_REMARKS { get; set; }
        [DataMember]
        public int? RISK_SOURCE_ID { get; set; }
        [DataMember]
        public int? SL_NO { get; set; }
        [DataMember]
        public string WORST_CONSEQUENCE_VALUE { get; set; }
        [DataMember]
        public decimal? WORST_PROBABILITY_VALUE { get; set; }
        [DataMember]
        public string WORST_SCORE_VALUE { get; set; }
    }
}
