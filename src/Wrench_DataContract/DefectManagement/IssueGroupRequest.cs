/*
 * Request body carrying a Token and a list of IssueGroup entries, each with its own header, three
 * user lists and PROCESS_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Request body for Issue Group (DefectManagement).
    /// </summary>
    [DataContract]
    public class IssueGroupRequest
    {
        [DataMember]
        public List<IssueGroup> IssueGroups { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
