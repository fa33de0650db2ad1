/*
 * One entry of Part.PartDocuments, with IDOC_ID, LINK_TYPE and OPERATION_ID as non-nullable ints,
 * so any member absent on read is 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part Documents record (Part).
    /// </summary>
    [DataContract]
    public class PartDocuments
    {
        [DataMember]
        public int IDOC_ID { get; set; }
        [DataMember]
        public int LINK_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
