/*
 * Pairs an optional ACTIONEE_TYPE with a non-nullable OPERATION_ID; NotificationConfiguration
 * carries a list of these.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Notifications
{
    /// <summary>
    /// Notification Actionee Type record (Notifications).
    /// </summary>
    [DataContract]
    public class NotificationActioneeType
    {
        [DataMember]
        public int? ACTIONEE_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
