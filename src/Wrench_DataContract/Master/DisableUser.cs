/*
 * Asks to disable one user by id, with an optional flag to clear personal data and an optional
 * PROCESS_ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Disable User record (Master).
    /// </summary>
    [DataContract]
    public class DisableUser
    {
        [DataMember]
        public bool? CLEAR_PERSONAL_DATA { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
    }
}
