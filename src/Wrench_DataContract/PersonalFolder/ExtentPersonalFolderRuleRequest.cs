using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Request body for Extent Personal Folder Rule (PersonalFolder).
    /// </summary>
    [DataContract]
    public class ExtentPersonalFolderRuleRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<ExtentPersonalFolderRule> extentPersonalFolderRules { get; set; }
    }
}
