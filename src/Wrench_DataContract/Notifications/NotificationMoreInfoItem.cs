using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Notifications
{
    /// <summary>
    /// Notification More Info Item record (Notifications).
    /// </summary>
    [DataContract]
    public class NotificationMoreInfoItem
    {
        [DataMember]
        public int MORE_INFO_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
