/*
 * Request body that unpublishes a list of PersonalFolder records under a Token, with the same
 * shape as PersonalFolderPublishRequest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Request body for Personal Folder Un Publish (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolderUnPublishRequest
    {
        [DataMember]
        public string Token { get; set; }
        /// <summary>
        /// Reads as false when absent, as in PersonalFolderPublishRequest.
        /// </summary>
        [DataMember]
        public bool extentToChild { get; set; }
        [DataMember]
        public List<PersonalFolder> personalfolder { get; set; }
    }
}
