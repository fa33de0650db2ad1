using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Request body for Snag Process Log (DefectManagement).
    /// </summary>
    [DataContract]
    public class SnagProcessLogRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<SnagProcessLog> snagProcessLogs { get; set; }
    }
}
