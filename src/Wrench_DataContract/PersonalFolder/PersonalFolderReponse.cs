/*
 * Response for personal-folder requests, holding OutputCreatePersonalFolder rows,
 * Utilities.ProcessDetail entries and a Token. It has the same shape as PartResponse.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Personal Folder Reponse record (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolderReponse
    {
        /// <summary>
        /// Null, not empty, when the member is absent from the input.
        /// </summary>
        [DataMember]
        public List<OutputCreatePersonalFolder> OutputCreatePersonalFolder { get; set; }
        [DataMember]
        public List<Wrench_DataContract.Utilities.ProcessDetail> ProcessDetails { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
