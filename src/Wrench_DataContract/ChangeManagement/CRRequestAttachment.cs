/*
 * Describes a file attached to a change request by name, URL, remarks and object link, with a
 * CREATECOPY switch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// CRRequest Attachment record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class CRRequestAttachment
    {
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        /// <summary>
        /// By ordinal name the serializer emits CREATECOPY, FILE_NAME, FILE_URL, OBJECT_ID,
        /// OBJECT_TYPE, OPERATION_ID and REMARKS, not the source order; a missing CREATECOPY reads
        /// as false.
        /// </summary>
        [DataMember]
        public bool CREATECOPY { get; set; }
        [DataMember]
        public string FILE_NAME { get; set; }
        [DataMember]
        public string FILE_URL { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
    }
}
