/*
 * Request body that wraps a Token string and a list of SnagGroup items. An omitted snagGroups list
 * deserializes as null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Request body for Snag Group (DefectManagement).
    /// </summary>
    [DataContract]
    public class SnagGroupRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<SnagGroup> snagGroups { get; set; }
    }
}
