using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Request body for Live Commenting Notification (Document).
    /// </summary>
    [DataContract]
    public class LiveCommentingNotificationRequest
    {
        [DataMember]
        public List<LiveCommentingNotificationItem> LiveCommentingNotification { get; set; }
    }
}
