/*
 * Serializable data contract that pairs one RFI type's details with its list of user groups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Projects
{
    /// <summary>
    /// Project RFITypes record (Projects).
    /// </summary>
    [DataContract]
    public class ProjectRFITypes
    {
        [DataMember]
        public RFITypeDetails RFITypeDetails { get; set; }
        /// <summary>
        /// The list starts null until it is assigned.
        /// </summary>
        [DataMember]
        public List<RFITypeUserGroups> RFITypeUserGroups { get; set; }
    }
}
