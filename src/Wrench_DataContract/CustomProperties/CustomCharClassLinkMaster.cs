/*
 * Lists the CustomCharClassChars rows for one CLASS_ID, with an IS_OBSOLETE value and a nullable
 * PROCESS_ID. CLASS_ID and OPERATION_ID are plain ints that fall back to 0 when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CustomProperties
{
    /// <summary>
    /// Custom Char Class Link Master record (CustomProperties).
    /// </summary>
    [DataContract]
    public class CustomCharClassLinkMaster
    {
        [DataMember]
        public int CLASS_ID { get; set; }
        [DataMember]
        public int? IS_OBSOLETE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public List<CustomCharClassChars> customCharClassChars { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
