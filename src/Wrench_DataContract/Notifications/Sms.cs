/*
 * Describes one text message as a data contract, with string MESSAGE and SEND_TO members.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Notifications
{
    /// <summary>
    /// Sms record (Notifications).
    /// </summary>
    [DataContract]
    public class Sms
    {
        [DataMember]
        public string MESSAGE { get; set; }
        /// <summary>
        /// Nullable, unlike PROCESS_ID, which reads back as 0 when absent.
        /// </summary>
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int PROCESS_ID { get; set; }
        [DataMember]
        public string SEND_TO { get; set; }
    }
}
