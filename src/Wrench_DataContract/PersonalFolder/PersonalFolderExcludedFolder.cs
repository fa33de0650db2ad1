/*
 * Pairs a PROPERTY name string with a value of no fixed type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Personal Folder Excluded Folder record (PersonalFolder).
    /// </summary>
    [DataContract]
    public class PersonalFolderExcludedFolder
    {
        [DataMember]
        public string PROPERTY { get; set; }
        /// <summary>
        /// Declared dynamic, so any value can be assigned to it, and the value's runtime type
        /// decides how it is written.
        /// </summary>
        [DataMember]
        public dynamic PROPERTY_VALUE { get; set; }
    }
}
