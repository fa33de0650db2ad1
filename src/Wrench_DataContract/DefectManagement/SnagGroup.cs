/*
 * Bundles one snag group for transfer: a SnagGroupHeader and three user lists whose element types
 * share one shape, an int OPERATION_ID and a nullable USER_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Snag Group record (DefectManagement).
    /// </summary>
    [DataContract]
    public class SnagGroup
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        /// <summary>
        /// The header and the lists arrive as null, not as empty, when a message omits them, so
        /// readers must check before iterating.
        /// </summary>
        [DataMember]
        public List<SnagGroupClosureUser> snagGroupClosureUsers { get; set; }
        [DataMember]
        public SnagGroupHeader snagGroupHeader { get; set; }
        [DataMember]
        public List<SnagGroupNotificationUser> snagGroupNotificationUsers { get; set; }
        [DataMember]
        public List<SnagGroupResolveUser> snagGroupResolveUsers { get; set; }
    }
}
