using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Request body for Checklist Auto Closure (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistAutoClosureRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<ChecklistAutoClosureDetail> checklistAutoClosureDetails { get; set; }
    }
}
