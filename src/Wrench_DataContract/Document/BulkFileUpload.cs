/*
 * Pairs a plain int FILE_ID with three string members. FILE_ID reads 0 when omitted, and each
 * string reads null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Bulk File Upload record (Document).
    /// </summary>
    [DataContract]
    public class BulkFileUpload
    {
        [DataMember]
        public int FILE_ID { get; set; }
        [DataMember]
        public string FILE_NAME_WITH_EXTENSION { get; set; }
        [DataMember]
        public string SOURCE_LOCATION { get; set; }
        [DataMember]
        public string TEMP_FILE_URL { get; set; }
    }
}
