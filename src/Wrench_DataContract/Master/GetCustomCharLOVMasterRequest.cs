/*
 * Request carrying three optional integer ids and a Token string. A null id is still written out
 * as a null value, because no member sets EmitDefaultValue to false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Request body for Get Custom Char LOVMaster (Master).
    /// </summary>
    [DataContract]
    public class GetCustomCharLOVMasterRequest
    {
        [DataMember]
        public int? CHAR_ID { get; set; }
        [DataMember]
        public int? CLASS_ID { get; set; }
        [DataMember]
        public int? ORDER_ID { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
