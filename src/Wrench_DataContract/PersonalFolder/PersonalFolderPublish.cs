/*
 * One entry of PersonalFolder.personalFolderPublish. OBJECT_TYPE holds a
 * PersonalFolder.PublishedTo number, such as 20 for Folder, and OBJECT_ID names the object of that
 * type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Personal Folder Publish record (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolderPublish
    {
        [DataMember]
        public int OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE { get; set; }
        /// <summary>
        /// Entries are Utilities.ObjectProperty;
        /// PersonalFolder.PersonalFolderPublishObjectProperties lists CAN_MANAGE as 3.
        /// </summary>
        [DataMember]
        public List<Wrench_DataContract.Utilities.ObjectProperty> objectProperties { get; set; }
        [DataMember]
        public List<Wrench_DataContract.Utilities.ObjectProperty> objectSubTypes { get; set; }
    }
}
