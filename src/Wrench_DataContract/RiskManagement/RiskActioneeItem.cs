using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RiskManagement
{
    /// <summary>
    /// Risk Actionee Item record (RiskManagement).
    /// </summary>
    [DataContract]
    public class RiskActioneeItem
    {
        [DataMember]
        public string ACTIONEE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
