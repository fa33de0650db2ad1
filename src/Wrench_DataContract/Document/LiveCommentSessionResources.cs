/*
 * Pairs a nullable USER_ID with the plain ints RESOURCE_TYPE and OPERATION_ID, both of which
 * default to 0 when a message leaves them out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Live Comment Session Resources record (Document).
    /// </summary>
    [DataContract]
    public class LiveCommentSessionResources
    {
        [DataMember]
        public int RESOURCE_TYPE { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
