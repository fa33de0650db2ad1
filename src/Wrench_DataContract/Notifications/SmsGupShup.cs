/*
 * Holds the parameters of a text-message request as a data contract whose members are all strings.
 * Values such as VERSION or MSG_TYPE therefore travel as text and are not checked here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Notifications
{
    /// <summary>
    /// Sms Gup Shup record (Notifications).
    /// </summary>
    [DataContract]
    public class SmsGupShup
    {
        [DataMember]
        public string AUTH_SCHEMA { get; set; }
        [DataMember]
        public string FORMAT { get; set; }
        [DataMember]
        public string MESSAGE { get; set; }
        [DataMember]
        public string METHOD { get; set; }
        [DataMember]
        public string MSG_TYPE { get; set; }
        [DataMember]
        public string PASSWORD { get; set; }
        [DataMember]
        public string PRINCIPLE_ENTITY_ID { get; set; }
        [DataMember]
        public string SEND_TO { get; set; }
        /// <summary>
        /// A string here, unlike the integer USER_ID of PushNotificationRegister.
        /// </summary>
        [DataMember]
        public string USER_ID { get; set; }
        [DataMember]
        public string VERSION { get; set; }
    }
}
