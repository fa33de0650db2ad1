using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Time Sheet Approvers (Master).
    /// </summary>
    [DataContract]
    public class TimeSheetApproversRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<TimeSheetApprovers> oTimeSheetApprovers { get; set; }
    }
}
