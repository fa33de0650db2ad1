/*
 * Groups one distribution list's header with its DlUser, DlGroup and DlExternalUser lists plus an
 * optional PROCESS_ID. DistributonListRequest sends a list of these graphs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Distributon List record (Master).
    /// </summary>
    [DataContract]
    public class DistributonList
    {
        [DataMember]
        public List<DlExternalUser> dlExternalUsers { get; set; }
        [DataMember]
        public List<DlGroup> dlGroups { get; set; }
        [DataMember]
        public DlHeader dlHeader { get; set; }
        [DataMember]
        public List<DlUser> dlUsers { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
