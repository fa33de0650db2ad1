/*
 * Unit record holding a nullable UNIT_ID, a code and a name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Unit record (Master).
    /// </summary>
    [DataContract]
    public class Unit
    {
        [DataMember]
        public int? UNIT_ID { get; set; }
        [DataMember]
        public string UNIT_CODE { get; set; }
        [DataMember]
        public string UNIT_NAME { get; set; }
        /// <summary>
        /// IS_ACTIVE is a plain int, so an omitted value reads as 0, whereas UNIT_ID reads as null.
        /// </summary>
        [DataMember]
        public int IS_ACTIVE { get; set; }
    }
}
