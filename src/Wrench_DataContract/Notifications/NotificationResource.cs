/*
 * Ties one resource, by RESOURCE_ID, to an operation, with an optional mode and type. The two
 * plain int ids read as 0 when absent, while the nullable mode and type stay null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Notifications
{
    /// <summary>
    /// Notification Resource record (Notifications).
    /// </summary>
    [DataContract]
    public class NotificationResource
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int RESOURCE_ID { get; set; }
        [DataMember]
        public int? RESOURCE_MODE { get; set; }
        [DataMember]
        public int? RESOURCE_TYPE { get; set; }
    }
}
