/*
 * Holds one notification's settings as a data contract. Each DataMember property is serialized
 * under its own name, so renaming one changes the wire format.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Notifications
{
    /// <summary>
    /// Notification Settings record (Notifications).
    /// </summary>
    [DataContract]
    public class NotificationSettings
    {
        [DataMember]
        public string DESCRIPTION { get; set; }
        /// <summary>
        /// A decimal, so a fractional value such as 1.5 is kept. It is null when absent.
        /// </summary>
        [DataMember]
        public decimal? DURATION { get; set; }
        [DataMember]
        public int? MAIL_TEMPLATE_ID { get; set; }
        [DataMember]
        public int? NOTIFICATION_EVENT_TYPE { get; set; }
        [DataMember]
        public int? NOTIFICATION_ID { get; set; }
        [DataMember]
        public int? NOTIFICATION_TRIGGERING_TYPE { get; set; }
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_SUB_ID { get; set; }
        [DataMember]
        public int? OBJECT_SUB_TYPE { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        /// <summary>
        /// The only non-nullable member here: if it is absent on read it stays 0, which looks the
        /// same as a sent 0.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
