using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Request body for Checklist User Group (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistUserGroupRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<ChecklistUserGroup> checklistUserGroups { get; set; }
    }
}
