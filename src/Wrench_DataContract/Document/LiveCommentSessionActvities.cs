/*
 * Holds one activity row of a session. FILE_TYPE and OPERATION_ID are plain ints that read 0 when
 * omitted. COMMENT_FILE_ID, FILE_ID and USER_ID can each be null, so a row may carry no file id at
 * all.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Live Comment Session Actvities record (Document).
    /// </summary>
    [DataContract]
    public class LiveCommentSessionActvities
    {
        [DataMember]
        public int? COMMENT_FILE_ID { get; set; }
        [DataMember]
        public int? FILE_ID { get; set; }
        [DataMember]
        public int FILE_TYPE { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
    }
}
