using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Live Comment Session Resource record (Document).
    /// </summary>
    [DataContract]
    public class LiveCommentSessionResource
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int RESOURCE_TYPE { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
    }
}
