/*
 * Data contract identifying the object a set of custom property details belongs to, by OBJECT_ID
 * and OBJECT_TYPE, alongside INT_REV_NO.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CustomProperties
{
    /// <summary>
    /// Custom Property Header record (CustomProperties).
    /// </summary>
    [DataContract]
    public class CustomPropertyHeader
    {
        /// <summary>
        /// INT_REV_NO and OBJECT_TYPE are plain ints and read 0 when unset; only OBJECT_ID can be
        /// null.
        /// </summary>
        [DataMember]
        public int INT_REV_NO { get; set; }
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE { get; set; }
    }
}
