/*
 * One element of FileTemplate.fileTemplateDetails. SL_NO is the only plain int and reads 0 when
 * omitted. The PROPERTY_ members and OPERATION_ID are nullable, and SEPARATOR is a string that may
 * be null or empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// file Template Details record (Document).
    /// </summary>
    [DataContract]
    public class fileTemplateDetails
    {
        [DataMember]
        public int? PROPERTY_ID { get; set; }
        [DataMember]
        public int? PROPERTY_LENGTH { get; set; }
        [DataMember]
        public int? PROPERTY_TYPE { get; set; }
        [DataMember]
        public string SEPARATOR { get; set; }
        [DataMember]
        public int SL_NO { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
    }
}
