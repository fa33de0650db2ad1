/*
 * Describes one thumbnail item, sent in ThumbnailRequest.thumbnailHeaders. Every member is either
 * a string or nullable, so any of them may be absent, and SIZE, FILE_ID and PROCESS_ID stay null
 * rather than becoming 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// Thumbnail Header record (Document).
    /// </summary>
    [DataContract]
    public class ThumbnailHeader
    {
        [DataMember]
        public string BASE_64_STRING { get; set; }
        [DataMember]
        public int? FILE_ID { get; set; }
        [DataMember]
        public string FILE_NAME { get; set; }
        [DataMember]
        public string FILE_URL { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
        [DataMember]
        public int? SIZE { get; set; }
    }
}
