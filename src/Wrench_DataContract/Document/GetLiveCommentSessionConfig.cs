using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Get Live Comment Session Config record (Document).
    /// </summary>
    [DataContract]
    public class GetLiveCommentSessionConfig
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public int? VIEWER_TYPE_ID { get; set; }
    }
}
