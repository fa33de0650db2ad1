using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Delivery Notification record (Mail).
    /// </summary>
    [DataContract]
    public class DeliveryNotification
    {
        [DataMember]
        public string NotifyCondition { get; set; }
    }
}
