/*
 * SMTP settings record with the server, an optional port, the sender address and a user name, plus
 * an ENABLE_SSL value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Email Config record (Master).
    /// </summary>
    [DataContract]
    public class EmailConfig
    {
        [DataMember]
        public string SMTP_SERVER { get; set; }
        [DataMember]
        public int? SMTP_PORT { get; set; }
        [DataMember]
        public string SENDER_ADDRESS { get; set; }
        [DataMember]
        public string USER_NAME { get; set; }
        /// <summary>
        /// ENABLE_SSL is an int, not a bool, so it is sent as a number and reads 0 when omitted.
        /// </summary>
        [DataMember]
        public int ENABLE_SSL { get; set; }
    }
}
