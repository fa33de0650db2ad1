/*
 * Names one folder by FolderId, with two lists of rule ids, ExtentRuleIds and
 * ExcludedChildRuleIds, and a nullable PROCESS_ID. ExtentPersonalFolderRuleRequest sends a list of
 * these.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Extent Personal Folder Rule record (PersonalFolder).
    /// </summary>
    [DataContract]
    public class ExtentPersonalFolderRule
    {
        [DataMember]
        public List<int> ExcludedChildRuleIds { get; set; }
        [DataMember]
        public List<int> ExtentRuleIds { get; set; }
        [DataMember]
        public int FolderId { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
