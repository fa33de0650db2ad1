/*
 * Describes one custom char definition: its id and name, char and data types, field and decimal
 * sizes, a mandatory flag, a default value, a query and PROCESS_ID. CustomCharMasterRequest sends
 * a list of these.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Custom Char Master record (Master).
    /// </summary>
    [DataContract]
    public class CustomCharMaster
    {
        [DataMember]
        public int? CHAR_ID { get; set; }
        [DataMember]
        public string CHAR_NAME { get; set; }
        [DataMember]
        public int? CHAR_TYPE { get; set; }
        [DataMember]
        public int? DATA_TYPE { get; set; }
        [DataMember]
        public int? DECIMAL_SIZE { get; set; }
        [DataMember]
        public string DEFAULT_VALUE { get; set; }
        [DataMember]
        public int? FIELD_SIZE { get; set; }
        /// <summary>
        /// Every number here is a nullable int, IS_MANDATORY included, so the contract requires
        /// none of them.
        /// </summary>
        [DataMember]
        public int? IS_MANDATORY { get; set; }
        [DataMember]
        public string QUERY { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
