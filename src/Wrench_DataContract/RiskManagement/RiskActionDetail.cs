/*
 * Serializable bundle of one RiskAction with lists of RiskActionee rows, RiskNotify rows and
 * Utilities.LogDetails entries. RiskDetail.riskActionDetails holds a list of these bundles, and
 * each list is null when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RiskManagement
{
    /// <summary>
    /// Risk Action Detail record (RiskManagement).
    /// </summary>
    [DataContract]
    public class RiskActionDetail
    {
        [DataMember]
        public List<Wrench_DataContract.Utilities.LogDetails> liLogDetails { get; set; }
        [DataMember]
        public RiskAction riskAction { get; set; }
        [DataMember]
        public List<RiskActionee> riskActionee { get; set; }
        [DataMember]
        public List<RiskNotify> riskNotify { get; set; }
    }
}
