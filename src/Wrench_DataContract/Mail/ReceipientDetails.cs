/*
 * Carries one mail's id, a numeric status and free-text remarks as a serializable data contract,
 * with no logic of its own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Receipient Details record (Mail).
    /// </summary>
    [DataContract]
    public class ReceipientDetails
    {
        [DataMember]
        public int MAIL_ID { get; set; }
        [DataMember]
        public int MAIL_STATUS { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
    }
}
