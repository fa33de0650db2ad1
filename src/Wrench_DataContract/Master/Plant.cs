/*
 * Plant entry with a code, a name and a nullable BRANCH_ID. IS_ACTIVE and IS_DEFAULT are ints
 * rather than bools, so each is sent as a number and reads 0 when missing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Plant record (Master).
    /// </summary>
    [DataContract]
    public class Plant
    {
        [DataMember]
        public int? PLANT_ID { get; set; }
        [DataMember]
        public string PLANT_CODE { get; set; }
        [DataMember]
        public string PLANT_NAME { get; set; }
        [DataMember]
        public int? BRANCH_ID { get; set; }
        [DataMember]
        public int IS_ACTIVE { get; set; }
        [DataMember]
        public int IS_DEFAULT { get; set; }
    }
}
