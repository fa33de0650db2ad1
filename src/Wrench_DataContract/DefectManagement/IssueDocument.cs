/*
 * Defines a serializable data-contract record that links an optional document ID to an operation
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Issue Document record (DefectManagement).
    /// </summary>
    [DataContract]
    public class IssueDocument
    {
        /// <summary>
        /// Nullable, so the record can exist without a document ID.
        /// </summary>
        [DataMember]
        public int? IDOC_ID { get; set; }
        /// <summary>
        /// A plain int that reads 0 when never set.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
