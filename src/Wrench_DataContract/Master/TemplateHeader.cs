/*
 * Template header with file name, file type, URL, template name and remarks as text. Every number
 * is a nullable int, covering ids, category, object type and settings such as FILE_NAMING_LOGIC.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Template Header record (Master).
    /// </summary>
    [DataContract]
    public class TemplateHeader
    {
        [DataMember]
        public string TEMPLATE_FILE_URL { get; set; }
        [DataMember]
        public int? TEMPLATE_ID { get; set; }
        /// <summary>
        /// FILE_ID and HTML_FILE_ID are separate nullable ids, so either can be set without the
        /// other.
        /// </summary>
        [DataMember]
        public int? FILE_ID { get; set; }
        [DataMember]
        public int? FILE_NAMING_LOGIC { get; set; }
        [DataMember]
        public int? HTML_FILE_ID { get; set; }
        /// <summary>
        /// INSERT_TEMPLATE, SAVE_WITHOUT_PHYSICALFILE and USE_DESKTOP_CONNECTOR are nullable ints,
        /// not bools, so each can be null, 0 or any other number.
        /// </summary>
        [DataMember]
        public int? INSERT_TEMPLATE { get; set; }
        [DataMember]
        public int? OBJECT_TYPE { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public string REMARKS { get; set; }
        [DataMember]
        public int? SAVE_WITHOUT_PHYSICALFILE { get; set; }
        [DataMember]
        public int? TEMPLATE_CATEGORY_ID { get; set; }
        [DataMember]
        public string TEMPLATE_FILE_NAME { get; set; }
        [DataMember]
        public string TEMPLATE_FILE_TYPE { get; set; }
        [DataMember]
        public string TEMPLATE_NAME { get; set; }
        [DataMember]
        public int? USE_DESKTOP_CONNECTOR { get; set; }
    }
}
