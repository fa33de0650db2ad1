/*
 * Holds one configuration entry by id, key, type and code, with a value of any type, and can nest
 * further entries in ConfigCodes, so Config objects can form a tree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Config record (Utilities).
    /// </summary>
    [DataContract]
    public class Config
    {
        [DataMember]
        public int CONFIG_ID { get; set; }
        [DataMember]
        public List<Config> ConfigCodes { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        /// <summary>
        /// Declared dynamic, which the serializer sees as object, so the runtime type of the
        /// assigned value decides how it is written.
        /// </summary>
        [DataMember]
        public dynamic VALUE { get; set; }
        [DataMember]
        public string CONFIG_KEY { get; set; }
        [DataMember]
        public string CONFIG_TYPE { get; set; }
        [DataMember]
        public string CODE { get; set; }
    }
}
