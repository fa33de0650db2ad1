/*
 * One issue process log entry: an IssueProcessHeader, its list of IssueProcessImage items and an
 * optional PROCESS_ID; IssueProcessLogRequest sends a list of these with a Token.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Issue Process Log record (DefectManagement).
    /// </summary>
    [DataContract]
    public class IssueProcessLog
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public IssueProcessHeader issueProcessHeader { get; set; }
        [DataMember]
        public List<IssueProcessImage> issueProcessImages { get; set; }
    }
}
