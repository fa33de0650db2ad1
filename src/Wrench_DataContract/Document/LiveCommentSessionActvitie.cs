using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Live Comment Session Actvitie record (Document).
    /// </summary>
    [DataContract]
    public class LiveCommentSessionActvitie
    {
        [DataMember]
        public int FILE_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
