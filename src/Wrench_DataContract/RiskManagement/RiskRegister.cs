using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RiskManagement
{
    /// <summary>
    /// Risk Register record (RiskManagement).
    /// </summary>
    [DataContract]
    public class RiskRegister
    {
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public int? RISK_REGISTER_ID { get; set; }
        [DataMember]
        public string RISK_REGISTER_REF_NO { get; set; }
        [DataMember]
        public string RISK_REGISTER_REMARKS { get; set; }
        /// <summary>Set only by the program's own calls (CProjects.CreateProject, RemoveProject) after their rights checks: no request carries it.</summary>
        public int? SKIP_EDIT_SECURITY { get; set; }
    }
}
