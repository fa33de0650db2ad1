/*
 * Serializable row of RiskActionDetail.riskActionee with a nullable ACTIONEE and an OPERATION_ID
 * that deserializes as 0 when absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RiskManagement
{
    /// <summary>
    /// Risk Actionee record (RiskManagement).
    /// </summary>
    [DataContract]
    public class RiskActionee
    {
        [DataMember]
        public int? ACTIONEE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
