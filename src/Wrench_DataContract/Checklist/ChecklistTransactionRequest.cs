/*
 * Wraps a Token string and a list of ChecklistTransaction items into one request body. When the
 * list member is absent, the property stays null rather than empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Request body for Checklist Transaction (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistTransactionRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<ChecklistTransaction> checklistTransaction { get; set; }
    }
}
