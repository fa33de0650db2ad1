/*
 * Data contract for a sign-in request with credentials, optional one-time code, workstation,
 * locale and GPS details. SAMLLoginRequest and WindowsLoginRequest derive from it, so every member
 * here is also part of those two contracts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Request body for Login (AccessControl).
    /// </summary>
    [DataContract]
    public class LoginRequest
    {
        /// <summary>
        /// The four GPS values are plain strings, so no number or range check happens during
        /// deserialization.
        /// </summary>
        [DataMember]
        public string GPS_ALTITUDE { get; set; }
        [DataMember]
        public string GPS_LATITUDE { get; set; }
        [DataMember]
        public string GPS_LOCATION { get; set; }
        [DataMember]
        public string GPS_LONGITUDE { get; set; }
        /// <summary>
        /// Nullable, so a sender that leaves the flag out gives null rather than 0; the same holds
        /// for the other int? flags here.
        /// </summary>
        [DataMember]
        public int? IS_PASSWORD_ENCRYPTED { get; set; }
        [DataMember]
        public string LANGUAGE { get; set; }
        [DataMember]
        public string LOGIN_NAME { get; set; }
        [DataMember]
        public string OTP { get; set; }
        [DataMember]
        public int? OTP_VALIDATION_REQUIRED { get; set; }
        [DataMember]
        public string PASSWORD { get; set; }
        /// <summary>
        /// Not nullable: a request without SERVER_ID deserializes with 0.
        /// </summary>
        [DataMember]
        public int SERVER_ID { get; set; }
        [DataMember]
        public int? SKIP_STRONG_PWD_VALIDATION { get; set; }
        /// <summary>
        /// Kept as text, not as a TimeZoneInfo, so any string passes deserialization.
        /// </summary>
        [DataMember]
        public string TIME_ZONE_ID { get; set; }
        [DataMember]
        public string WORKSTATION_ID { get; set; }
        [DataMember]
        public string WORKSTATION_NAME { get; set; }
    }
}
