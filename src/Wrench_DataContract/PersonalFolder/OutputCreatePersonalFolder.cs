/*
 * Pairs a FOLDER_ID with a PROCESS_ID as one entry of
 * PersonalFolderReponse.OutputCreatePersonalFolder. Both are non-nullable, unlike the nullable
 * PROCESS_ID of OutputCreatePart.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Output Create Personal Folder record (PersonalFolder).
    /// </summary>
    [DataContract]
    public class OutputCreatePersonalFolder
    {
        [DataMember]
        public int FOLDER_ID { get; set; }
        [DataMember]
        public int PROCESS_ID { get; set; }
    }
}
