/*
 * Describes one custom char class: a nullable id, a name, an INHERIT_ON_REVISE value and
 * PROCESS_ID. CustomCharClassMasterRequest sends a list of these.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Custom Char Class Master record (Master).
    /// </summary>
    [DataContract]
    public class CustomCharClassMaster
    {
        [DataMember]
        public int? CLASS_ID { get; set; }
        [DataMember]
        public string CLASS_NAME { get; set; }
        /// <summary>
        /// A nullable int, not a bool.
        /// </summary>
        [DataMember]
        public int? INHERIT_ON_REVISE { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
