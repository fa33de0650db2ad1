/*
 * Submits a one-time password for a user against an object; OBJECT_TYPE is nullable, while
 * OBJECT_ID and USER_ID default to 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// OTPVerification record (Mail).
    /// </summary>
    [DataContract]
    public class OTPVerification
    {
        [DataMember]
        public int OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public string OTP { get; set; }
        [DataMember]
        public int USER_ID { get; set; }
    }
}
