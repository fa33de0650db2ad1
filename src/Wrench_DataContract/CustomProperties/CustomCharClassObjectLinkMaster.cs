/*
 * Attaches a list of CustomCharClassLink entries, each naming a class, to one object chosen by
 * nullable OBJECT_ID and OBJECT_TYPE, under a nullable PROCESS_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CustomProperties
{
    /// <summary>
    /// Custom Char Class Object Link Master record (CustomProperties).
    /// </summary>
    [DataContract]
    public class CustomCharClassObjectLinkMaster
    {
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public List<CustomCharClassLink> customCharClassLinks { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
