/*
 * Serializable action record nested as RiskActionDetail.riskAction, carrying the nullable RISK_ID
 * of its risk. The name, description, comments and response are strings; RISK_ACTION_MODE,
 * RISK_ACTION_PRIORITY and ADD_AS_CLOSED are nullable ints; and RISK_ACTION_DUE_DATE is a nullable
 * DateTime.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RiskManagement
{
    /// <summary>
    /// Risk Action record (RiskManagement).
    /// </summary>
    [DataContract]
    public class RiskAction
    {
        [DataMember]
        public int? ADD_AS_CLOSED { get; set; }
        /// <summary>
        /// OPERATION_ID is the only plain int here and reads 0 when omitted.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string RISK_ACTION_COMMENTS { get; set; }
        [DataMember]
        public string RISK_ACTION_DESC { get; set; }
        [DataMember]
        public DateTime? RISK_ACTION_DUE_DATE { get; set; }
        [DataMember]
        public int? RISK_ACTION_ID { get; set; }
        [DataMember]
        public int? RISK_ACTION_MODE { get; set; }
        [DataMember]
        public string RISK_ACTION_NAME { get; set; }
        [DataMember]
        public int? RISK_ACTION_PRIORITY { get; set; }
        [DataMember]
        public string RISK_ACTION_RESPONSE { get; set; }
        [DataMember]
        public int? RISK_ID { get; set; }
    }
}
