/*
 * Serializable provider settings record nested as SMSConfigurations.sMSProviderDetails. All
 * members except the nullable SMS_PROVIDER_ID are strings, including SMS_AUTH_SCHEME, SMS_METHOD,
 * SMS_FROMAT, SMS_VERSION and the account user name and password. None of them is parsed or
 * checked on deserialization.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ShortMessage
{
    /// <summary>
    /// SMSProvider Details record (ShortMessage).
    /// </summary>
    [DataContract]
    public class SMSProviderDetails
    {
        [DataMember]
        public string SMS_ACCOUNT_PASSWORD { get; set; }
        [DataMember]
        public string SMS_ACCOUNT_USER_NAME { get; set; }
        [DataMember]
        public string SMS_AUTH_SCHEME { get; set; }
        [DataMember]
        public string SMS_FROMAT { get; set; }
        [DataMember]
        public string SMS_METHOD { get; set; }
        [DataMember]
        public string SMS_PRINCIPLE_ENTITY_ID { get; set; }
        [DataMember]
        public int? SMS_PROVIDER_ID { get; set; }
        [DataMember]
        public string SMS_VERSION { get; set; }
    }
}
