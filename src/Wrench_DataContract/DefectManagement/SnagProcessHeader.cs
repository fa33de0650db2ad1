/*
 * Carries the scalar fields of one snag process entry, nested in SnagProcessLog. SNAG_PROCESS_ID
 * is the only non-nullable member and reads 0 when absent; every other value field can stay null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Snag Process Header record (DefectManagement).
    /// </summary>
    [DataContract]
    public class SnagProcessHeader
    {
        [DataMember]
        public DateTime? ACTUAL_FINISH_DATE { get; set; }
        [DataMember]
        public string RECTIFICATION_REMARKS { get; set; }
        [DataMember]
        public int? RECTIFICATION_STATUS { get; set; }
        [DataMember]
        public int? SKIP_VALIDATION { get; set; }
        [DataMember]
        public int? SNAG_ID { get; set; }
        [DataMember]
        public int? SNAG_STATUS { get; set; }
        /// <summary>
        /// Under DataContractSerializer, members without an Order are written in alphabetical name
        /// order. COMMENTS is therefore serialized right after ACTUAL_FINISH_DATE, and moving these
        /// declarations does not change the XML layout.
        /// </summary>
        [DataMember]
        public string COMMENTS { get; set; }
        [DataMember]
        public int? IS_ACTIVE { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int SNAG_PROCESS_ID { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
    }
}
