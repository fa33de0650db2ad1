using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Personal Folder User Chache Item record (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolderUserChacheItem
    {
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public int userId { get; set; }
    }
}
