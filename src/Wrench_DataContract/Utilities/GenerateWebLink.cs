/*
 * Data contract naming several objects of one type for a single web-link operation. It carries
 * values only and holds no logic.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Generate Web Link record (Utilities).
    /// </summary>
    [DataContract]
    public class GenerateWebLink
    {
        /// <summary>
        /// A list, so one request can name several object ids; all of them share the single
        /// OBJECT_TYPE below.
        /// </summary>
        [DataMember]
        public List<int> OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE { get; set; }
        [DataMember]
        public int WEB_LINK_OPERATION_ID { get; set; }
    }
}
