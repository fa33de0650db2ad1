/*
 * Data contract naming a class, a method and a mode, with parameter names and values as two lists
 * plus an embedded DataResponse. It holds values only.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Manage WEI record (Utilities).
    /// </summary>
    [DataContract]
    public class ManageWEI
    {
        [DataMember]
        public string CLASS_NAME { get; set; }
        [DataMember]
        public string METHOD_NAME { get; set; }
        [DataMember]
        public string MODE { get; set; }
        [DataMember]
        public int MODULE_ID { get; set; }
        /// <summary>
        /// A DataResponse carried inside the request; it is null when the sender omits it.
        /// </summary>
        [DataMember]
        public DataResponse OUTPUT_DATA_RESPONSE { get; set; }
        /// <summary>
        /// Names and values travel in two separate lists; the contract does not pair them.
        /// </summary>
        [DataMember]
        public List<string> PARAM_NAME { get; set; }
        [DataMember]
        public List<string> PARAM_VALUE { get; set; }
        [DataMember]
        public string TOKEN { get; set; }
        [DataMember]
        public int WEI_CONFIG_ID { get; set; }
    }
}
