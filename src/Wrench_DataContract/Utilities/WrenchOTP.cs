/*
 * Data contract for issuing a one-time code: authentication id, password and type, target object,
 * code length, source, type and remarks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// Wrench OTP record (Utilities).
    /// </summary>
    [DataContract]
    public class WrenchOTP
    {
        [DataMember]
        public string AUTHENTICATION_ID { get; set; }
        [DataMember]
        public string AUTHENTICATION_PASSWORD { get; set; }
        [DataMember]
        public int AUTHENTICATION_TYPE { get; set; }
        /// <summary>
        /// Nullable, as are OBJECT_TYPE, OTP_LENGTH, OTP_SOURCE and OTP_TYPE, so omitted values
        /// stay null.
        /// </summary>
        [DataMember]
        public int? IS_PASSWORD_ENCRYPTED { get; set; }
        /// <summary>
        /// Not nullable, unlike OBJECT_TYPE: an omitted object id reads 0 while an omitted type
        /// reads null.
        /// </summary>
        [DataMember]
        public int OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public int? OTP_LENGTH { get; set; }
        [DataMember]
        public int? OTP_SOURCE { get; set; }
        [DataMember]
        public int? OTP_TYPE { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
        [DataMember]
        public string SOURCE_ID { get; set; }
    }
}
