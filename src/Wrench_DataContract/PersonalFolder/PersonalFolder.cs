using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Personal Folder record (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolder
    {
        [DataMember]
        public int FOLDER_ID { get; set; }
        [DataMember]
        public PersonalFolderCustomCharacteristic[] PF_CUSTOM_CHARS { get; set; }
        [DataMember]
        public PersonalFolderRule[] PF_RULES { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public int USER_ID { get; set; }
        [DataMember]
        public List<PersonalFolderCustomCharacteristic> personalFolderCustomCharacteristics { get; set; }
        [DataMember]
        public List<PersonalFolderExcludedFolder> personalFolderExcludedFolders { get; set; }
        [DataMember]
        public PersonalFolderHeader personalFolderHeader { get; set; }
        [DataMember]
        public List<PersonalFolderLink> personalFolderLink { get; set; }
        [DataMember]
        public List<PersonalFolderPublish> personalFolderPublish { get; set; }
        [DataMember]
        public List<PersonalFolderRule> personalFolderRules { get; set; }

        /// <summary>
        /// The object properties a publish entry carries (ObjectProperty.PROPERTY): CAN_MANAGE is property 3, the one
        /// ValidatePublishPersonalFolder accepts.
        /// </summary>
        public enum PersonalFolderPublishObjectProperties
        {
            CAN_MANAGE = 3,
        }

        /// <summary>
        /// Kinds of object a folder is published to (OBJECT_TYPE of personalFolderPublish, the numbers
        /// CPersonalFolder.PublishChild.cs publishes them under).
        /// </summary>
        public enum PublishedTo
        {
            DocumentClass = 5,
            Folder = 20,
            ChildFolderOfFolder = 52,
        }

        /// <summary>
        /// Kinds of share whose users GetPersonalFolderAccessUserDetails looks up (its PERSONAL_FOLDER_TYPE numbers):
        /// a child folder's parent folder, a whole document class, one document class of it.
        /// </summary>
        public enum AccessUserTypes
        {
            Folders = 2,
            DCC = 3,
            DC = 4,
        }
    }
}
