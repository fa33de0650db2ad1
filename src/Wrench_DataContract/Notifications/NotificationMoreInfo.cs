/*
 * Pairs a MORE_INFO_TYPE with an OPERATION_ID; both are plain ints, so each reads as 0 when
 * absent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Notifications
{
    /// <summary>
    /// Notification More Info record (Notifications).
    /// </summary>
    [DataContract]
    public class NotificationMoreInfo
    {
        [DataMember]
        public int MORE_INFO_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
