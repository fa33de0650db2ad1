using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Request body for Personal Folder User Chache (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolderUserChacheRequest
    {
        [DataMember]
        public List<PersonalFolderUserChacheItem> PersonalFolderUserChache { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
