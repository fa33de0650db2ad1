using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Personal Folder Bulk Import Request Personalfolder Item record (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolderBulkImportRequestPersonalfolderItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public PersonalFolderHeader personalFolderHeader { get; set; }
    }
}
