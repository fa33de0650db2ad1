/*
 * Wraps a token, an optional bulk operation id and a list of checklists into one request body.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Request body for Checklist (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistRequest
    {
        [DataMember]
        public int? BULK_OPERATION_ID { get; set; }
        [DataMember]
        public string Token { get; set; }
        /// <summary>
        /// Each element is a Checklist, which itself extends ProcessRequest.
        /// </summary>
        [DataMember]
        public List<Checklist> checklist { get; set; }
    }
}
