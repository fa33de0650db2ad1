/*
 * Serializable row of RiskDetail.riskObjects with a nullable OBJECT_ID and OBJECT_TYPE pair and an
 * OPERATION_ID that deserializes as 0 when absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RiskManagement
{
    /// <summary>
    /// Risk Objects record (RiskManagement).
    /// </summary>
    [DataContract]
    public class RiskObjects
    {
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
