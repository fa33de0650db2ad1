/*
 * Groups one object under a CR: its details, the change requests raised on it and the resources
 * listed for it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// CRObject record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class CRObject
    {
        /// <summary>
        /// A missing list arrives as null, not empty.
        /// </summary>
        [DataMember]
        public List<CRObjectChangeRequest> cRObjectChangeRequests { get; set; }
        [DataMember]
        public CRObjectDetails cRObjectDetails { get; set; }
        [DataMember]
        public List<CRObjectResource> cRObjectResources { get; set; }
    }
}
