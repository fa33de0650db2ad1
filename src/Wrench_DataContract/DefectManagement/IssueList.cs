/*
 * One issue entry as sent in IssueListRequest: an IssueHeader plus lists of custom property
 * details, closure, notification and resolve users, documents, files, images and tasks, and an
 * optional PROCESS_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Issue List record (DefectManagement).
    /// </summary>
    [DataContract]
    public class IssueList
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        /// <summary>
        /// Uses CustomPropertyDetails from this namespace, the same type CustomProperty names by
        /// its full path.
        /// </summary>
        [DataMember]
        public List<CustomPropertyDetails> customProperty { get; set; }
        [DataMember]
        public List<IssueClosureUser> issueClosureUsers { get; set; }
        [DataMember]
        public List<IssueDocument> issueDocuments { get; set; }
        [DataMember]
        public List<IssueFile> issueFiles { get; set; }
        /// <summary>
        /// The only single object here; all other members besides PROCESS_ID are lists, none
        /// initialized, so each can be null.
        /// </summary>
        [DataMember]
        public IssueHeader issueHeader { get; set; }
        [DataMember]
        public List<IssueImage> issueImages { get; set; }
        [DataMember]
        public List<IssueNotificationUser> issueNotificationUsers { get; set; }
        [DataMember]
        public List<IssueResolveUser> issueResolveUsers { get; set; }
        [DataMember]
        public List<IssueTask> issueTasks { get; set; }
    }
}
