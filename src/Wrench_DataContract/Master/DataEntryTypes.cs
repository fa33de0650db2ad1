/*
 * Describes one data entry type with a nullable id, a name and an active flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Data Entry Types record (Master).
    /// </summary>
    [DataContract]
    public class DataEntryTypes
    {
        [DataMember]
        public int? ENTRY_ID { get; set; }
        [DataMember]
        public string ENTRY_NAME { get; set; }
        [DataMember]
        public int IS_ACTIVE { get; set; }
        /// <summary>
        /// Nests further DataEntryTypes, so the record can carry a tree of any depth.
        /// </summary>
        [DataMember]
        public List<DataEntryTypes> EntryTypes { get; set; }
    }
}
