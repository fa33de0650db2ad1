/*
 * Wraps a token and a list of checklist rules into one request body.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Request body for Checklist Rule (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistRuleRequest
    {
        [DataMember]
        public string Token { get; set; }
        /// <summary>
        /// Null, not empty, when omitted.
        /// </summary>
        [DataMember]
        public List<ChecklistRule> checklistRule { get; set; }
    }
}
