/*
 * Sub-activity record with ids, a description and flags, plus a DocumentActivityCollection and a
 * child node of its own type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Sub Activity Details record (Master).
    /// </summary>
    [DataContract]
    public class SubActivityDetails
    {
        [DataMember]
        public CollectionBase DocumentActivityCollection { get; set; }
        /// <summary>
        /// objDocumentActivitesChildNode makes the type recursive. The contract does not set
        /// IsReference, so a chain of nodes has to end in null rather than point back to an earlier
        /// node.
        /// </summary>
        [DataMember]
        public SubActivityDetails objDocumentActivitesChildNode { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string SUB_ACTIVITY_DESCRIPTION { get; set; }
        [DataMember]
        public int? SUB_ACTIVITY_ID { get; set; }
        [DataMember]
        public int PLANT_ID { get; set; }
        [DataMember]
        public int PROJ_TYPE_ID { get; set; }
        [DataMember]
        public int? DOC_CATEGORY_ID { get; set; }
        [DataMember]
        public int IS_ACTIVE { get; set; }
    }
}
