/*
 * One entry of Part.PartRelatedItems, naming another part by RELATED_PART_ID together with an
 * integer RELATION_TYPE and OPERATION_ID, none of them nullable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part Related Items record (Part).
    /// </summary>
    [DataContract]
    public class PartRelatedItems
    {
        [DataMember]
        public int RELATED_PART_ID { get; set; }
        [DataMember]
        public int RELATION_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
