using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Report
{
    /// <summary>
    /// Request body for Report Operation Log (Report).
    /// </summary>
    [DataContract]
    public class ReportOperationLogRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<ReportOperationLog> reportOperationLogs { get; set; }
    }
}
