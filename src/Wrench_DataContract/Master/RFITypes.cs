/*
 * Pairs one RfiTypeDetails object with a list of Projects.RFITypeUserGroups links, so the type
 * details and their user-group links travel as a single unit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// RFITypes record (Master).
    /// </summary>
    [DataContract]
    public class RFITypes
    {
        [DataMember]
        public RfiTypeDetails rfiTypeDetails { get; set; }
        [DataMember]
        public List<Wrench_DataContract.Projects.RFITypeUserGroups> rfiTypeUserGroupLinks { get; set; }
    }
}
