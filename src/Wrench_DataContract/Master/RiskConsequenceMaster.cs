/*
 * Risk consequence entry with code, description, CONSEQUENCE_VALUE and FINANCIAL_VALUE as text,
 * plus six nullable ints, including an id, a parent id and a type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Risk Consequence Master record (Master).
    /// </summary>
    [DataContract]
    public class RiskConsequenceMaster
    {
        [DataMember]
        public string CONSEQUENCE_VALUE { get; set; }
        /// <summary>
        /// FINANCIAL_VALUE is a string, so an amount like 1000.50 travels as text and any numeric
        /// parsing is left to the receiver.
        /// </summary>
        [DataMember]
        public string FINANCIAL_VALUE { get; set; }
        /// <summary>
        /// IS_LEAF_LEVEL is a nullable int rather than a bool.
        /// </summary>
        [DataMember]
        public int? IS_LEAF_LEVEL { get; set; }
        [DataMember]
        public string RISK_CONSEQUENCE_CODE { get; set; }
        [DataMember]
        public string RISK_CONSEQUENCE_DESC { get; set; }
        [DataMember]
        public int? RISK_CONSEQUENCE_ID { get; set; }
        [DataMember]
        public int? RISK_CONSEQUENCE_PARENT_ID { get; set; }
        [DataMember]
        public int? RISK_CONSEQUENCE_TYPE { get; set; }
        [DataMember]
        public int? SL_NO { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
