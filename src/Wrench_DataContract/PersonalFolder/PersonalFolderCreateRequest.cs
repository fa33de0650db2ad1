using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Request body for Personal Folder Create (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolderCreateRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<PersonalFolder> personalfolder { get; set; }
    }
}
