/*
 * Pairs a part id with a nullable process id. PartResponse carries a list of these in
 * OutputCreatePart.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Output Create Part record (Part).
    /// </summary>
    [DataContract]
    public class OutputCreatePart
    {
        [DataMember]
        public int PART_ID { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
