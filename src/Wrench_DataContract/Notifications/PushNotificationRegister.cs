/*
 * Carries one push-notification registration as a data contract, pairing a string token with
 * integer ids. All three ids are non-nullable, so any absent one reads back as 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Notifications
{
    /// <summary>
    /// Push Notification Register record (Notifications).
    /// </summary>
    [DataContract]
    public class PushNotificationRegister
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int PUSH_NOTIFICATION_REGISTER_ID { get; set; }
        [DataMember]
        public string REGISTRATION_TOKEN { get; set; }
        [DataMember]
        public int USER_ID { get; set; }
    }
}
