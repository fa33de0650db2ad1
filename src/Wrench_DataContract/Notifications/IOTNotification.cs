/*
 * Describes one notification to send: title, subtitle, body, type and priority, the object and
 * mail it relates to, and the device tokens and user ids it targets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Notifications
{
    /// <summary>
    /// IOTNotification record (Notifications).
    /// </summary>
    [DataContract]
    public class IOTNotification
    {
        [DataMember]
        public string BODY { get; set; }
        /// <summary>
        /// A plain bool, so it reads as false when absent.
        /// </summary>
        [DataMember]
        public bool CONTENT_AVAILABLE { get; set; }
        [DataMember]
        public int MAIL_ID { get; set; }
        [DataMember]
        public int MAIL_OPERATION_ID { get; set; }
        [DataMember]
        public string NOTIFICATION_TYPE { get; set; }
        [DataMember]
        public int OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE { get; set; }
        [DataMember]
        public string PRIORITY { get; set; }
        /// <summary>
        /// This list and USER_IDS both start as null, so a sender that sets neither leaves this
        /// object with no targets.
        /// </summary>
        [DataMember]
        public List<string> REGISTRATION_TOKEN { get; set; }
        [DataMember]
        public string SUB_TITLE { get; set; }
        [DataMember]
        public string TITLE { get; set; }
        [DataMember]
        public List<int> USER_IDS { get; set; }
    }
}
