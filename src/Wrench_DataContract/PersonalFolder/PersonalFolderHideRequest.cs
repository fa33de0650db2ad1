using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Request body for Personal Folder Hide (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolderHideRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<PersonalFolder> personalfolder { get; set; }
    }
}
