/*
 * Describes one cost code: its code and description, its own and its parent's ids, a list
 * position, an active flag, FNA_ID and optional order types, with one nested child node.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Cost Code Master record (Master).
    /// </summary>
    [DataContract]
    public class CostCodeMaster
    {
        [DataMember]
        public string COST_CODE { get; set; }
        [DataMember]
        public string COST_CODE_DESCRIPTION { get; set; }
        [DataMember]
        public int? COST_CODE_ID { get; set; }
        [DataMember]
        public int? COST_CODE_PARENT_ID { get; set; }
        [DataMember]
        public System.Collections.CollectionBase CostCodeOrderTypesCollection { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public int SL_NO { get; set; }
        /// <summary>
        /// Holds a single child CostCodeMaster, which may nest its own child, so a chain of any
        /// depth travels inside one object.
        /// </summary>
        [DataMember]
        public CostCodeMaster costCodeMasterChildNode { get; set; }
        [DataMember]
        public int? IS_ACTIVE { get; set; }
        [DataMember]
        public int? FNA_ID { get; set; }
    }
}
