/*
 * User counterpart of WfTeamEscalGroupItem, held in WfTeamStageDetail.wfTeamEscalUser: a nullable
 * USER_ID, ESC_DAYS and CALENDAR_ID, plus a plain-int OPERATION_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Team Escal User Item record (Master).
    /// </summary>
    [DataContract]
    public class WfTeamEscalUserItem
    {
        [DataMember]
        public int? CALENDAR_ID { get; set; }
        [DataMember]
        public int? ESC_DAYS { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
    }
}
