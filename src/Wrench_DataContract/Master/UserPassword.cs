/*
 * Carries one password change for a USER_ID: the current and new values, a type code and the
 * auto-create flag. UserPasswordRequest sends a list of these with a Token.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// User Password record (Master).
    /// </summary>
    [DataContract]
    public class UserPassword
    {
        [DataMember]
        public int? CREATE_PASSWORD_AUTOMATICALLY { get; set; }
        [DataMember]
        public string CURRENT_PASSWORD { get; set; }
        [DataMember]
        public string NEW_PASSWORD { get; set; }
        [DataMember]
        public int? PASSWORD_TYPE { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
        /// <summary>
        /// USER_ID is a plain int, so a missing id reads as 0 rather than null.
        /// </summary>
        [DataMember]
        public int USER_ID { get; set; }
    }
}
