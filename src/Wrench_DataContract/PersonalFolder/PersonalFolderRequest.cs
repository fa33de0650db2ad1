/*
 * General request body for personal folders: a Token string and a list of PersonalFolder records
 * under the lower-case member name personalfolder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Request body for Personal Folder (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolderRequest
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<PersonalFolder> personalfolder { get; set; }
    }
}
