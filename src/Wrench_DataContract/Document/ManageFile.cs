/*
 * Describes one file as a data contract, with optional inline content in BASE64_STRING, several
 * name and location strings, and GPS values. Every value member is nullable, so a client can send
 * only the fields that apply and leave the rest as null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Manage File record (Document).
    /// </summary>
    [DataContract]
    public class ManageFile
    {
        [DataMember]
        public string BASE64_STRING { get; set; }
        [DataMember]
        public int? DOC_TYPE { get; set; }
        [DataMember]
        public int? FILE_ID { get; set; }
        [DataMember]
        public string FILE_NAME { get; set; }
        [DataMember]
        public string FILE_TYPE { get; set; }
        [DataMember]
        public string FILE_URL { get; set; }
        /// <summary>
        /// GPS_ALTITUDE is a float and keeps about seven significant digits, so 1234.5678 comes
        /// back as roughly 1234.568. The decimal latitude and longitude keep their digits exactly.
        /// </summary>
        [DataMember]
        public float? GPS_ALTITUDE { get; set; }
        [DataMember]
        public decimal? GPS_LATITUDE { get; set; }
        [DataMember]
        public string GPS_LOCATION { get; set; }
        [DataMember]
        public decimal? GPS_LONGITUDE { get; set; }
        [DataMember]
        public int? IS_ENCRYPTED { get; set; }
        [DataMember]
        public int? IS_THUMBNAIL_REQUIRED { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public int? PARENT_FILE_ID { get; set; }
        [DataMember]
        public int? RELATED_FILE_ID { get; set; }
        [DataMember]
        public string SOURCE_LOCATION { get; set; }
        [DataMember]
        public string SOURCE_PATH { get; set; }
    }
}
