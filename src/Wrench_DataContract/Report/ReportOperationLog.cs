/*
 * Serializable log row naming a report by REPORT_ID and REPORT_NAME, an object by OBJECT_ID and
 * OBJECT_TYPE, and an OPERATION_TYPE, along with the user, process, IP address and a description.
 * REPORT_ID, OBJECT_ID, OBJECT_TYPE and OPERATION_TYPE are plain ints that read 0 when omitted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Report
{
    /// <summary>
    /// Report Operation Log record (Report).
    /// </summary>
    [DataContract]
    public class ReportOperationLog
    {
        [DataMember]
        public string DESCRIPTION { get; set; }
        [DataMember]
        public string IP_ADDRESS { get; set; }
        /// <summary>
        /// LOG_TIME is carried as a string rather than a DateTime, so no format is parsed or
        /// checked when the row is deserialized.
        /// </summary>
        [DataMember]
        public string LOG_TIME { get; set; }
        [DataMember]
        public int OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE { get; set; }
        [DataMember]
        public int OPERATION_TYPE { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public int REPORT_ID { get; set; }
        [DataMember]
        public string REPORT_NAME { get; set; }
        [DataMember]
        public int? USER_ID { get; set; }
        [DataMember]
        public string USER_NAME { get; set; }
    }
}
