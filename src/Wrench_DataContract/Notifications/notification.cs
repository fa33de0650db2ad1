/*
 * Carries the text of one notification and its options as a data contract. Every member is a
 * string, including priority and notificationtype, and the lower-case property names are the
 * serialized names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Notifications
{
    /// <summary>
    /// notification record (Notifications).
    /// </summary>
    [DataContract]
    public class notification
    {
        [DataMember]
        public string body { get; set; }
        [DataMember]
        public string notificationtype { get; set; }
        [DataMember]
        public string priority { get; set; }
        [DataMember]
        public string sound { get; set; }
        [DataMember]
        public string subtitle { get; set; }
        [DataMember]
        public string title { get; set; }
    }
}
