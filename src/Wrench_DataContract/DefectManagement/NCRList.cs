/*
 * One NCR entry as sent in NCRListRequest: an NCRHeader plus lists of custom property details,
 * closure, notification and resolve users, documents, files, images and tasks. It declares no
 * PROCESS_ID itself, unlike IssueList, and derives from ProcessRequest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using Wrench_DataContract.Utilities;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// NCRList record (DefectManagement).
    /// </summary>
    [DataContract]
    public class NCRList : ProcessRequest
    {
        /// <summary>
        /// Shares the CustomPropertyDetails type with IssueList and CustomProperty.
        /// </summary>
        [DataMember]
        public List<CustomPropertyDetails> customProperty { get; set; }
        [DataMember]
        public List<NCRClosureUser> nCRClosureUsers { get; set; }
        [DataMember]
        public List<NCRDocument> nCRDocuments { get; set; }
        [DataMember]
        public List<NCRFile> nCRFiles { get; set; }
        /// <summary>
        /// The only single object here; the other members are lists, none initialized, so each can
        /// be null.
        /// </summary>
        [DataMember]
        public NCRHeader nCRHeader { get; set; }
        [DataMember]
        public List<NCRImage> nCRImages { get; set; }
        [DataMember]
        public List<NCRNotificationUser> nCRNotificationUsers { get; set; }
        [DataMember]
        public List<NCRResolveUser> nCRResolveUsers { get; set; }
        [DataMember]
        public List<NCRTask> nCRTasks { get; set; }
    }
}
