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
        /// The object properties a publish entry carries (ObjectProperty.PROPERTY).
        /// </summary>
        public enum PersonalFolderPublishObjectProperties
        {
            CAN_MANAGE = 1,
        }
    }
}
