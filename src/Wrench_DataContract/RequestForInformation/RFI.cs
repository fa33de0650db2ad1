/*
 * Serializable aggregate of one RFI: a single RfiDetails object and a single RFIConversation
 * object, plus lists of RfiObject, RfiRecipient and RfiReference rows. Each member is null, not
 * empty, when it is absent from a message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.RequestForInformation
{
    /// <summary>
    /// RFI record (RequestForInformation).
    /// </summary>
    [DataContract]
    public class RFI
    {
        [DataMember]
        public RFIConversation rfiConversations { get; set; }
        [DataMember]
        public RfiDetails rfiDetails { get; set; }
        [DataMember]
        public List<RfiObject> rfiObjects { get; set; }
        [DataMember]
        public List<RfiRecipient> rfiRecipients { get; set; }
        [DataMember]
        public List<RfiReference> rfiReferences { get; set; }
    }
}
