/*
 * One entry of Part.PartUOMConvFactor. All members are ints, and only OPERATION_ID may be null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Part
{
    /// <summary>
    /// Part UOMConv Factor record (Part).
    /// </summary>
    [DataContract]
    public class PartUOMConvFactor
    {
        [DataMember]
        public int CONV_TYPE { get; set; }
        /// <summary>
        /// An int, so only whole-number factors fit in it.
        /// </summary>
        [DataMember]
        public int CON_FACT { get; set; }
        [DataMember]
        public int CON_ID { get; set; }
        [DataMember]
        public int CON_UOM_ID { get; set; }
        [DataMember]
        public int PART_UOM_CFCT_ID { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
    }
}
