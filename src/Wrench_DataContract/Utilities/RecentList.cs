/*
 * Data contract for one group type with an optional object id and type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Recent List record (Utilities).
    /// </summary>
    [DataContract]
    public class RecentList
    {
        /// <summary>
        /// Not nullable, so it reads 0 when omitted, unlike the two nullable members below.
        /// </summary>
        [DataMember]
        public int GROUP_TYPE { get; set; }
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
    }
}
