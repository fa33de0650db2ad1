/*
 * Wraps a token and a list of checklist closure details in one request body.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Request body for Checklist Closure (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistClosureRequest
    {
        /// <summary>
        /// Plain text; the contract sets no format on it.
        /// </summary>
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<ChecklistClosureDetail> checklistClosureDetails { get; set; }
    }
}
