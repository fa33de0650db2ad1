/*
 * Carries one predefined LOV value of a block, with its id and an OPERATION_ID, inside
 * BlockMaster.blockPredefinedLov.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Block Predefined Lov record (Master).
    /// </summary>
    [DataContract]
    public class BlockPredefinedLov
    {
        [DataMember]
        public int BLOCK_LOV_ID { get; set; }
        [DataMember]
        public string LOV_VALUE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
