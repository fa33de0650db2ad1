/*
 * Header of an NCR process log entry: the nullable NCR_ID it refers to, NCR_STATUS,
 * RECTIFICATION_STATUS and remarks, COMMENTS, ACTUAL_FINISH_DATE, USER_ID and SKIP_VALIDATION;
 * NCRProcessLog holds one beside its images.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// NCRProcess Header record (DefectManagement).
    /// </summary>
    [DataContract]
    public class NCRProcessHeader
    {
        [DataMember]
        public DateTime? ACTUAL_FINISH_DATE { get; set; }
        [DataMember]
        public string COMMENTS { get; set; }
        /// <summary>
        /// int? here, whereas IssueProcessHeader holds IS_ACTIVE as a string; code mapping both
        /// must handle the two types.
        /// </summary>
        [DataMember]
        public int? IS_ACTIVE { get; set; }
        [DataMember]
        public int? NCR_ID { get; set; }
        /// <summary>
        /// Plain int, unlike most members here, so it reads 0 when not supplied.
        /// </summary>
        [DataMember]
        public int NCR_PROCESS_ID { get; set; }
        [DataMember]
        public int? NCR_STATUS { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public string RECTIFICATION_REMARKS { get; set; }
        [DataMember]
        public int? RECTIFICATION_STATUS { get; set; }
        [DataMember]
        public int? SKIP_VALIDATION { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
    }
}
