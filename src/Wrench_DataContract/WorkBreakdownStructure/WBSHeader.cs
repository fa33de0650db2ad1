/*
 * Serializable WBS header holding IS_LOCKED, OPERATION_ID and WBS_ID, each nullable so any of them
 * may be left unset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WorkBreakdownStructure
{
    /// <summary>
    /// WBSHeader record (WorkBreakdownStructure).
    /// </summary>
    [DataContract]
    public class WBSHeader
    {
        [DataMember]
        public int? IS_LOCKED { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int? WBS_ID { get; set; }
    }
}
