/*
 * Aggregates one LiveCommentSession with its activity, file and resource lists. Each property has
 * the same name as its type or element type, which C# permits, and any of them is null when
 * omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Live Comment Sessions record (Document).
    /// </summary>
    [DataContract]
    public class LiveCommentSessions
    {
        [DataMember]
        public LiveCommentSession LiveCommentSession { get; set; }
        [DataMember]
        public List<LiveCommentSessionActvities> LiveCommentSessionActvities { get; set; }
        [DataMember]
        public List<LiveCommentSessionFiles> LiveCommentSessionFiles { get; set; }
        [DataMember]
        public List<LiveCommentSessionResources> LiveCommentSessionResources { get; set; }
    }
}
