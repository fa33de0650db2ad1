/*
 * Combines an IssueGroupHeader with three user lists for closure, notification and resolve users
 * and an optional PROCESS_ID; IssueGroupRequest sends a list of these alongside a token.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Issue Group record (DefectManagement).
    /// </summary>
    [DataContract]
    public class IssueGroup
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        /// <summary>
        /// None of these lists is initialized, so each can be null when absent.
        /// </summary>
        [DataMember]
        public List<IssueGroupClosureUser> issueGroupClosureUsers { get; set; }
        [DataMember]
        public IssueGroupHeader issueGroupHeader { get; set; }
        [DataMember]
        public List<IssueGroupNotificationUser> issueGroupNotificationUsers { get; set; }
        [DataMember]
        public List<IssueGroupResolveUser> issueGroupResolveUsers { get; set; }
    }
}
