/*
 * Carries live-commenting settings as ints. Only NUMBERING_TEMPLATE_ID is nullable; the other six
 * members read 0 when a message omits them. A client that leaves out a setting therefore gets 0
 * rather than a deserialization error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Live Comment Session Config record (Document).
    /// </summary>
    [DataContract]
    public class LiveCommentSessionConfig
    {
        [DataMember]
        public int DENY_FILE_EDIT { get; set; }
        [DataMember]
        public int INVITE_TRANSMITTAL_CC_RESOURCES { get; set; }
        [DataMember]
        public int INVITE_WF_STAGE_CC_RESOURCES { get; set; }
        [DataMember]
        public int IS_DEFAULT_VIEWER { get; set; }
        [DataMember]
        public int? NUMBERING_TEMPLATE_ID { get; set; }
        [DataMember]
        public int USE_SPECTOR_BY_DEFAULT { get; set; }
        [DataMember]
        public int VIEWER_TYPE_ID { get; set; }
    }
}
