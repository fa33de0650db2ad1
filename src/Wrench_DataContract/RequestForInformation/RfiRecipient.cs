/*
 * Serializable row of RFI.rfiRecipients with a nullable USER_ID and RECIPIENT_TYPE. Unlike in
 * ConversationRecipient, USER_ID here may be null, while OPERATION_ID still defaults to 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RequestForInformation
{
    /// <summary>
    /// Rfi Recipient record (RequestForInformation).
    /// </summary>
    [DataContract]
    public class RfiRecipient
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
        [DataMember]
        public int? RECIPIENT_TYPE { get; set; }
    }
}
