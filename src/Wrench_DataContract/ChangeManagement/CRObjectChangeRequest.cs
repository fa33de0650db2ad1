/*
 * Bundles one change request on an object: its details record plus lists of comments and
 * attachments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// Request body for CRObject Change (ChangeManagement).
    /// </summary>
    [DataContract]
    public class CRObjectChangeRequest
    {
        [DataMember]
        public List<CRRequestAttachment> cRRequestAttachments { get; set; }
        [DataMember]
        public List<CRRequestComment> cRRequestComments { get; set; }
        /// <summary>
        /// A single record rather than a list, so one request carries at most one details entry.
        /// </summary>
        [DataMember]
        public CRRequestDetails cRRequestDetails { get; set; }
    }
}
