/*
 * Gathers everything for one workflow team stage: a WfTeamStageProperties object plus lists of
 * ResGroup, ResUser, EscalGroup, EscalUser, CustMailRes and OriginLink items. Each list is its own
 * [DataMember], so any one of them can be null when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Team Stage Detail record (Master).
    /// </summary>
    [DataContract]
    public class WfTeamStageDetail
    {
        [DataMember]
        public List<WfTeamCustMailResGroupItem> wfTeamCustMailResGroup { get; set; }
        [DataMember]
        public List<WfTeamCustMailResUserItem> wfTeamCustMailResUser { get; set; }
        [DataMember]
        public List<WfTeamEscalGroupItem> wfTeamEscalGroup { get; set; }
        [DataMember]
        public List<WfTeamEscalUserItem> wfTeamEscalUser { get; set; }
        [DataMember]
        public List<WfTeamOriginLinkItem> wfTeamOriginLink { get; set; }
        [DataMember]
        public List<WfTeamResGroup> wfTeamResGroups { get; set; }
        [DataMember]
        public List<WfTeamResUser> wfTeamResUsers { get; set; }
        /// <summary>
        /// Only this object carries STAGE_ID; none of the list item types has a stage id of its
        /// own, so every list belongs to the stage named here.
        /// </summary>
        [DataMember]
        public WfTeamStageProperties wfTeamStageProperties { get; set; }
    }
}
