/*
 * Bundles one CR: a header, custom property values, attachments and objects, where each object
 * nests its own change requests with their comments and attachments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// CR record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class CR
    {
        /// <summary>
        /// With no Order set, DataContractSerializer writes PROCESS_ID before cRAttachments,
        /// because ordinal comparison puts uppercase letters ahead of lowercase ones.
        /// </summary>
        [DataMember]
        public int PROCESS_ID { get; set; }
        [DataMember]
        public List<CRAttachment> cRAttachments { get; set; }
        [DataMember]
        public List<CRCustomPropertyItem> cRCustomProperty { get; set; }
        [DataMember]
        public CRHeader cRHeader { get; set; }
        [DataMember]
        public List<CRObject> cRObjects { get; set; }
    }
}
