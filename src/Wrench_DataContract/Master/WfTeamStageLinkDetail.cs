/*
 * Link entry with a nullable LINK_ID, a LINK_TEXT and a DROP_PERCENTAGE.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Wf Team Stage Link Detail record (Master).
    /// </summary>
    [DataContract]
    public class WfTeamStageLinkDetail
    {
        /// <summary>
        /// DROP_PERCENTAGE is a string, unlike PERCENT_COMP in WfTeamStageProperties, which is
        /// decimal?.
        /// </summary>
        [DataMember]
        public string DROP_PERCENTAGE { get; set; }
        [DataMember]
        public int? LINK_ID { get; set; }
        [DataMember]
        public string LINK_TEXT { get; set; }
    }
}
