/*
 * SMS provider settings held entirely as four strings: PROVIDER_NAME, PROVIDER_URL, SENDER_ID and
 * USER_NAME. SENDER_ID is text here, although DocNumberFormat holds its SENDER_ID as an int.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// SMSConfig record (Master).
    /// </summary>
    [DataContract]
    public class SMSConfig
    {
        [DataMember]
        public string PROVIDER_NAME { get; set; }
        [DataMember]
        public string PROVIDER_URL { get; set; }
        [DataMember]
        public string SENDER_ID { get; set; }
        [DataMember]
        public string USER_NAME { get; set; }
    }
}
