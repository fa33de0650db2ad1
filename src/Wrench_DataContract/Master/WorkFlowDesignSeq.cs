/*
 * Describes one numbering sequence for a design with nullable ids, a name, a prefix and the next
 * number to use; no numbering logic lives here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Work Flow Design Seq record (Master).
    /// </summary>
    [DataContract]
    public class WorkFlowDesignSeq
    {
        [DataMember]
        public int? WF_DESIGN_SEQ_ID { get; set; }
        [DataMember]
        public int? WF_ID { get; set; }
        [DataMember]
        public int? PLANT_ID { get; set; }
        [DataMember]
        public string SEQ_NAME { get; set; }
        [DataMember]
        public string PREFIX { get; set; }
        /// <summary>
        /// Not nullable, so an absent value reads as 0 rather than null.
        /// </summary>
        [DataMember]
        public int NEXT_NUMBER { get; set; }
    }
}
