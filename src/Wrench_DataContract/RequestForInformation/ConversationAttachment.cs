/*
 * Serializable row of RFIConversation.conversationAttachments, naming a file by FILE_NAME and
 * FILE_URL with a DESCRIPTION and a nullable OBJECT_ID and OBJECT_TYPE pair. OPERATION_ID is a
 * plain int, so an omitted one deserializes as 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RequestForInformation
{
    /// <summary>
    /// Conversation Attachment record (RequestForInformation).
    /// </summary>
    [DataContract]
    public class ConversationAttachment
    {
        [DataMember]
        public string DESCRIPTION { get; set; }
        [DataMember]
        public string FILE_NAME { get; set; }
        [DataMember]
        public string FILE_URL { get; set; }
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
