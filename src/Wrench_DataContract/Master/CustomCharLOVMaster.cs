/*
 * Describes one LOV value of a custom char within a class: the char, class and LOV ids, the value
 * and its description, an order id, PROCESS_ID and OPERATION_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Custom Char LOVMaster record (Master).
    /// </summary>
    [DataContract]
    public class CustomCharLOVMaster
    {
        [DataMember]
        public int? CHAR_ID { get; set; }
        [DataMember]
        public int? CLASS_ID { get; set; }
        [DataMember]
        public string LOV_DESCRIPTION { get; set; }
        [DataMember]
        public int? LOV_ID { get; set; }
        [DataMember]
        public string LOV_VALUE { get; set; }
        /// <summary>
        /// The only plain int here, so it reads 0 when left out.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
