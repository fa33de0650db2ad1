/*
 * Serializable details record of an RFIConversation, holding CONVERSATION_TEXT plus nullable ints
 * for OPERATION_ID, RFI_CONVERSATION_ID, PARENT_RFI_CONVERSATION_ID and SEND. Every numeric member
 * here is nullable, unlike those of the recipient and attachment rows beside it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RequestForInformation
{
    /// <summary>
    /// Conversation Details record (RequestForInformation).
    /// </summary>
    [DataContract]
    public class ConversationDetails
    {
        [DataMember]
        public string CONVERSATION_TEXT { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int? PARENT_RFI_CONVERSATION_ID { get; set; }
        [DataMember]
        public int? RFI_CONVERSATION_ID { get; set; }
        [DataMember]
        public int? SEND { get; set; }
    }
}
