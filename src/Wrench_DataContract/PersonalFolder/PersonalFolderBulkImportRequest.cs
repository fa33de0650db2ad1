/*
 * Request body that sends a list of PersonalFolder records with a Token and a nullable
 * BULK_OPERATION_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Request body for Personal Folder Bulk Import (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolderBulkImportRequest
    {
        /// <summary>
        /// PersonalFolderHeader has a member of the same name, so each folder can carry one too.
        /// </summary>
        [DataMember]
        public int? BULK_OPERATION_ID { get; set; }
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public List<PersonalFolder> personalfolder { get; set; }
    }
}
