/*
 * Data contract for one-time-code authentication of an id, optionally tied to an object by id and
 * type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Utilities
{
    /// <summary>
    /// OTPAuthentication record (Utilities).
    /// </summary>
    [DataContract]
    public class OTPAuthentication
    {
        [DataMember]
        public string AUTHENTICATION_ID { get; set; }
        /// <summary>
        /// OBJECT_ID, OBJECT_TYPE and UPDATE_STATUS are nullable, so an omitted value stays null
        /// instead of becoming 0.
        /// </summary>
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public string OTP { get; set; }
        [DataMember]
        public string PASSWORD { get; set; }
        [DataMember]
        public int? UPDATE_STATUS { get; set; }
    }
}
