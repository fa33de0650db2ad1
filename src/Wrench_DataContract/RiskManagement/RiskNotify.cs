/*
 * Serializable row of RiskActionDetail.riskNotify pairing a nullable NOTIFY_USER_ID with a
 * nullable NOTIFICATION_TYPE. OPERATION_ID is a plain int that reads 0 when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RiskManagement
{
    /// <summary>
    /// Risk Notify record (RiskManagement).
    /// </summary>
    [DataContract]
    public class RiskNotify
    {
        [DataMember]
        public int? NOTIFICATION_TYPE { get; set; }
        [DataMember]
        public int? NOTIFY_USER_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
