/*
 * One custom characteristic of a personal folder: a string value, an LOV_CODE, a nullable LOV_ID
 * and two flags.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Personal Folder Custom Characteristic record (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolderCustomCharacteristic
    {
        [DataMember]
        public string CHARACTERISTIC_VALUE { get; set; }
        /// <summary>
        /// Both flags are strings, not bools, so whatever text marks them is passed through
        /// unchecked here.
        /// </summary>
        [DataMember]
        public string IS_ENABLE_FLAG { get; set; }
        [DataMember]
        public string IS_VISIBLE_FLAG { get; set; }
        [DataMember]
        public string LOV_CODE { get; set; }
        [DataMember]
        public int? LOV_ID { get; set; }
    }
}
