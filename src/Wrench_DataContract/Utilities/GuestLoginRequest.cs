/*
 * Data contract for a guest sign-in: an id, a key, a numeric authentication type and the
 * workstation it comes from.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Request body for Guest Login (AccessControl).
    /// </summary>
    [DataContract]
    public class GuestLoginRequest
    {
        [DataMember]
        public string AUTHENTICATION_ID { get; set; }
        [DataMember]
        public string AUTHENTICATION_KEY { get; set; }
        [DataMember]
        public int AUTHENTICATION_TYPE { get; set; }
        /// <summary>
        /// The property name is the wire name, so this member serializes as WORK_STATION_ID, not as
        /// LoginRequest's WORKSTATION_ID.
        /// </summary>
        [DataMember]
        public string WORK_STATION_ID { get; set; }
    }
}
