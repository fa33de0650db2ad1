/*
 * Carries one comment on a change request with its id and an optional operation id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.ChangeManagement
{
    /// <summary>
    /// CRRequest Comment record (ChangeManagement).
    /// </summary>
    [DataContract]
    public class CRRequestComment
    {
        /// <summary>
        /// Non-nullable, so a comment sent without an id reads as 0.
        /// </summary>
        [DataMember]
        public int COMMENT_ID { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public string COMMENT { get; set; }
    }
}
