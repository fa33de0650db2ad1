/*
 * Serializable link between a source object and a destination object under one OPERATION_ID and
 * XCHANGE_CODE, giving for each side its id, type, revision, internal revision and version
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.WrenchXchange
{
    /// <summary>
    /// Xchange Object Link record (WrenchXchange).
    /// </summary>
    [DataContract]
    public class XchangeObjectLink
    {
        [DataMember]
        public int DESTINATION_OBJECT_ID { get; set; }
        [DataMember]
        public int DESTINATION_OBJECT_INT_REV_NO { get; set; }
        [DataMember]
        public int DESTINATION_OBJECT_REV_NO { get; set; }
        [DataMember]
        public int DESTINATION_OBJECT_TYPE { get; set; }
        [DataMember]
        public int DESTINATION_OBJECT_VER_NO { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int SOURCE_OBJECT_ID { get; set; }
        [DataMember]
        public int SOURCE_OBJECT_INT_REV_NO { get; set; }
        [DataMember]
        public int SOURCE_OBJECT_REV_NO { get; set; }
        /// <summary>
        /// Only the source side carries a string form of its revision next to the int
        /// SOURCE_OBJECT_REV_NO; the destination has just the int.
        /// </summary>
        [DataMember]
        public string SOURCE_OBJECT_REV_NO_VALUE { get; set; }
        [DataMember]
        public int SOURCE_OBJECT_TYPE { get; set; }
        [DataMember]
        public int SOURCE_OBJECT_VER_NO { get; set; }
        [DataMember]
        public string XCHANGE_CODE { get; set; }
        /// <summary>
        /// Every int member reads 0 when absent, so a 0 link id cannot be told apart from an unset
        /// one.
        /// </summary>
        [DataMember]
        public int XCHANGE_OBJECT_LINK_ID { get; set; }
    }
}
