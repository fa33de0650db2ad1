/*
 * Carries a custom call given by a mode and a registration code, with a token and the names and
 * values of its parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Custom API record (Utilities).
    /// </summary>
    [DataContract]
    public class CustomAPI
    {
        [DataMember]
        public string MODE { get; set; }
        /// <summary>
        /// PARAM_NAME and PARAM_VALUE are separate lists, and the type does not make their lengths
        /// match.
        /// </summary>
        [DataMember]
        public List<string> PARAM_NAME { get; set; }
        [DataMember]
        public List<string> PARAM_VALUE { get; set; }
        [DataMember]
        public string REGISTRATION_CODE { get; set; }
        [DataMember]
        public string TOKEN { get; set; }
    }
}
