/*
 * Combines an NCRGroupHeader with closure, notification and resolve user lists and an optional
 * PROCESS_ID; NCRGroupRequest sends a list of these with a Token, mirroring IssueGroup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// NCRGroup record (DefectManagement).
    /// </summary>
    [DataContract]
    public class NCRGroup
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        /// <summary>
        /// None of these lists is initialized, so each can be null when absent.
        /// </summary>
        [DataMember]
        public List<NCRGroupClosureUser> nCRGroupClosureUsers { get; set; }
        [DataMember]
        public NCRGroupHeader nCRGroupHeader { get; set; }
        [DataMember]
        public List<NCRGroupNotificationUser> nCRGroupNotificationUsers { get; set; }
        [DataMember]
        public List<NCRGroupResolveUser> nCRGroupResolveUsers { get; set; }
    }
}
