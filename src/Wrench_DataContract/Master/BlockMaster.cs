/*
 * Describes one block definition (code, description, type, data type, date format, default, length
 * and query) together with its predefined LOV values. BlockMasterRequest sends a list of these.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Block Master record (Master).
    /// </summary>
    [DataContract]
    public class BlockMaster
    {
        [DataMember]
        public string BLOCK_CODE { get; set; }
        [DataMember]
        public string BLOCK_DESC { get; set; }
        [DataMember]
        public int? BLOCK_ID { get; set; }
        [DataMember]
        public int? BLOCK_TYPE { get; set; }
        [DataMember]
        public int? DATA_TYPE { get; set; }
        [DataMember]
        public string DATE_FORMAT { get; set; }
        [DataMember]
        public string DEFAULT_VALUE { get; set; }
        [DataMember]
        public int? LENGTH { get; set; }
        [DataMember]
        public string QUERY { get; set; }
        /// <summary>
        /// Holds this block's fixed LOV values; null when the payload omits the list.
        /// </summary>
        [DataMember]
        public List<BlockPredefinedLov> blockPredefinedLov { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
