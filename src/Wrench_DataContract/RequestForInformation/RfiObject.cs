/*
 * Serializable row of RFI.rfiObjects holding an OBJECT_ID and OBJECT_TYPE pair and an EXT_LINK_ID
 * and EXT_LINK_TYPE pair, all nullable. OPERATION_ID alone is a plain int and defaults to 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RequestForInformation
{
    /// <summary>
    /// Rfi Object record (RequestForInformation).
    /// </summary>
    [DataContract]
    public class RfiObject
    {
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? EXT_LINK_ID { get; set; }
        [DataMember]
        public int? EXT_LINK_TYPE { get; set; }
    }
}
