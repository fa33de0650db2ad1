/*
 * Extends ProcessRequest with one checklist header and its list of item details, serialized
 * together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using Wrench_DataContract.Utilities;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist record (Checklist).
    /// </summary>
    [DataContract]
    public class Checklist : ProcessRequest
    {
        [DataMember]
        public ChecklistHeader checklistHeader { get; set; }
        /// <summary>
        /// Null, not an empty list, when the sender omits it.
        /// </summary>
        [DataMember]
        public List<ChecklistItemDetail> checklistItemDetails { get; set; }
    }
}
