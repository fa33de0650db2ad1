/*
 * Groups one distribution list's header with its genealogy, group, trans-or-submittal type and
 * user lists, plus an optional PROCESS_ID, so a whole list travels as one graph.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// DL_Masters record (Master).
    /// </summary>
    [DataContract]
    public class DL_Masters
    {
        [DataMember]
        public List<DistributionListGenealogy> DistributionListGenealogys { get; set; }
        [DataMember]
        public List<DistributionListGroup> DistributionListGroups { get; set; }
        /// <summary>
        /// A single object, while the other members are lists that come back null when omitted.
        /// </summary>
        [DataMember]
        public DistributionListHeader DistributionListHeader { get; set; }
        [DataMember]
        public List<DistributionListTransOrSubmittalType> DistributionListTransOrSubmittalTypes { get; set; }
        [DataMember]
        public List<DistributionListUser> DistributionListUsers { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
