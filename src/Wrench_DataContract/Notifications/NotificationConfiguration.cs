/*
 * Extends ProcessRequest with a notification's settings and its lists of actionee types, more-info
 * types and resources. One object thus carries everything inherited from ProcessRequest plus the
 * full configuration.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using Wrench_DataContract.Utilities;

namespace Wrench_DataContract.Notifications
{
    /// <summary>
    /// Notification Configuration record (Notifications).
    /// </summary>
    [DataContract]
    public class NotificationConfiguration : ProcessRequest
    {
        /// <summary>
        /// These lists have no initializer and arrive as null when omitted.
        /// </summary>
        [DataMember]
        public List<NotificationActioneeType> notificationActioneeTypes { get; set; }
        [DataMember]
        public List<NotificationMoreInfo> notificationMoreInfo { get; set; }
        [DataMember]
        public List<NotificationResource> notificationResources { get; set; }
        [DataMember]
        public NotificationSettings notificationSettings { get; set; }
    }
}
