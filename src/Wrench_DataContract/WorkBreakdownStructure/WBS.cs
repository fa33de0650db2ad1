/*
 * Serializable record pairing a PROCESS_ID with one WBSHeader, whose ids are all nullable while
 * PROCESS_ID reads 0 when absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WorkBreakdownStructure
{
    /// <summary>
    /// WBS record (WorkBreakdownStructure).
    /// </summary>
    [DataContract]
    public class WBS
    {
        [DataMember]
        public int PROCESS_ID { get; set; }
        [DataMember]
        public WBSHeader wbsHeader { get; set; }
    }
}
