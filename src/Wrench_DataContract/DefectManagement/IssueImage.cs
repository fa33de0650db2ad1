/*
 * Data contract for one image on an IssueList entry; besides a nullable FILE_ID,
 * ORIGINAL_FILE_NAME and TEMP_FILE_URL it can carry the image content itself as a base64 string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.DefectManagement
{
    /// <summary>
    /// Issue Image record (DefectManagement).
    /// </summary>
    [DataContract]
    public class IssueImage
    {
        [DataMember]
        public string FILE_BASE64_STRING { get; set; }
        [DataMember]
        public int? FILE_ID { get; set; }
        /// <summary>
        /// Plain int, so it reads 0 when not supplied.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public string ORIGINAL_FILE_NAME { get; set; }
        [DataMember]
        public string TEMP_FILE_URL { get; set; }
    }
}
