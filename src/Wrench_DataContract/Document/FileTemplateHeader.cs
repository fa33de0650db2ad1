/*
 * FILE_NAME_TEMPLATE_ID and FILE_NAME_TEMPLATE_TYPE are plain ints and become 0 when omitted.
 * OPERATION_ID is nullable, so it can tell an absent value from 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// File Template Header record (Document).
    /// </summary>
    [DataContract]
    public class FileTemplateHeader
    {
        [DataMember]
        public int FILE_NAME_TEMPLATE_ID { get; set; }
        [DataMember]
        public string FILE_NAME_TEMPLATE_NAME { get; set; }
        [DataMember]
        public int FILE_NAME_TEMPLATE_TYPE { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
    }
}
