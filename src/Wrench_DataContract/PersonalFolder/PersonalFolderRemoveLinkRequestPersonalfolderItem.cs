using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Personal Folder Remove Link Request Personalfolder Item record (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolderRemoveLinkRequestPersonalfolderItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
