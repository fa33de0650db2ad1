/*
 * Describes one property of a master by id, field name, property name and data type, with integer
 * flags. All the flags are plain ints, so an omitted flag arrives as 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// A property of a master of the master engine (MASTER_DTL), as GetMasterConfigData returns it.
    /// </summary>
    [DataContract]
    public class MasterDetails
    {
        [DataMember]
        public int PROPERTY_ID { get; set; }
        [DataMember]
        public int MASTER_ID { get; set; }
        [DataMember]
        public string FIELD_NAME { get; set; }
        [DataMember]
        public string PROPERTY_NAME { get; set; }
        [DataMember]
        public int DATA_TYPE { get; set; }
        [DataMember]
        public int IS_PRIMARY_KEY { get; set; }
        [DataMember]
        public int IS_UNIQUE { get; set; }
        [DataMember]
        public int IS_MANDATORY { get; set; }
        /// <summary>
        /// REFERENCE_PROPERTY_ID, DEFAULT_ON_OPERATION and SL_NO are the only nullable numbers
        /// here, so only they can show that no value was sent.
        /// </summary>
        [DataMember]
        public int? REFERENCE_PROPERTY_ID { get; set; }
        [DataMember]
        public string DEFAULT_VALUE { get; set; }
        [DataMember]
        public int? DEFAULT_ON_OPERATION { get; set; }
        [DataMember]
        public int? SL_NO { get; set; }
    }
}
