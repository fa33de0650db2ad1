/*
 * Serializable record that pairs a nullable ORDER_ID and PROCESS_ID with a list of
 * CustomCharLOVProjectLinkLOV entries. CustomCharLOVProjectLinkRequest carries a list of these
 * records under customCharLOVProjectLinkMaster.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Projects
{
    /// <summary>
    /// Custom Char LOVProject Link record (Projects).
    /// </summary>
    [DataContract]
    public class CustomCharLOVProjectLink
    {
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public List<CustomCharLOVProjectLinkLOV> customCharLOVProjectLinkLOVs { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
