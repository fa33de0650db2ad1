/*
 * Carries a SESSION_ID, a Token string and a list of ints. The list is null when omitted and empty
 * when it is sent empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Get Live Comment Session record (Document).
    /// </summary>
    [DataContract]
    public class GetLiveCommentSession
    {
        [DataMember]
        public List<int> LiveCommentSessionProperty { get; set; }
        [DataMember]
        public int SESSION_ID { get; set; }
        [DataMember]
        public string Token { get; set; }
    }
}
