using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Request body for Issue Process Log (DefectManagement).
    /// </summary>
    [DataContract]
    public class IssueProcessLogRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<IssueProcessLog> issueProcessLogs { get; set; }
    }
}
