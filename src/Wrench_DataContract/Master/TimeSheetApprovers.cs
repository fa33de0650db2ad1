/*
 * Bundles one approver header with its list of approver users and a nullable PROCESS_ID;
 * TimeSheetApproversRequest sends a list of these with a Token.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Time Sheet Approvers record (Master).
    /// </summary>
    [DataContract]
    public class TimeSheetApprovers
    {
        [DataMember]
        public OTimeSheetApproverHeader oTimeSheetApproverHeader { get; set; }
        [DataMember]
        public List<OTimeSheetApproverUser> oTimeSheetApproverUsers { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
