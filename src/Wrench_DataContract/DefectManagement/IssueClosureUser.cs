/*
 * Data contract pairing a nullable USER_ID with an OPERATION_ID for IssueList.issueClosureUsers;
 * OPERATION_ID is a plain int and reads 0 when unset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Issue Closure User record (DefectManagement).
    /// </summary>
    [DataContract]
    public class IssueClosureUser
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
    }
}
