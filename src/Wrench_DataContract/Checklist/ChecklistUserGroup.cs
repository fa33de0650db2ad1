/*
 * Groups a list of ChecklistUserGroupHeader rows under one nullable PROCESS_ID. Readers must
 * handle a null list, since no initializer creates one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Checklist
{
    /// <summary>
    /// Checklist User Group record (Checklist).
    /// </summary>
    [DataContract]
    public class ChecklistUserGroup
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public List<ChecklistUserGroupHeader> checklistUserGroups { get; set; }
    }
}
