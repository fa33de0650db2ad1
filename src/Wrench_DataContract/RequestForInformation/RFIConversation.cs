/*
 * Serializable conversation bundle nested in RFI.rfiConversations: one ConversationDetails with
 * lists of ConversationRecipient and ConversationAttachment rows. DataContractSerializer writes
 * these members alphabetically, so conversationAttachments comes first even though it is declared
 * last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RequestForInformation
{
    /// <summary>
    /// RFIConversation record (RequestForInformation).
    /// </summary>
    [DataContract]
    public class RFIConversation
    {
        [DataMember]
        public ConversationDetails conversationDetails { get; set; }
        [DataMember]
        public List<ConversationRecipient> conversationRecipients { get; set; }
        [DataMember]
        public List<ConversationAttachment> conversationAttachments { get; set; }
    }
}
