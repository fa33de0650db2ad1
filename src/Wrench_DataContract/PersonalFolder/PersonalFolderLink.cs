/*
 * One entry of PersonalFolder.personalFolderLink, naming an object by its non-nullable OBJECT_ID
 * and OBJECT_TYPE, both 0 when absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Personal Folder Link record (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolderLink
    {
        [DataMember]
        public int OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE { get; set; }
    }
}
