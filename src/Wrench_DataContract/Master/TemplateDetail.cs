/*
 * One mapping row of a template, with CONTAINER, LOCATION, SECTION and MAPPING_MODE as text,
 * nullable property, related-property and detail ids, and a nested TemplateMoreInfo object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Template Detail record (Master).
    /// </summary>
    [DataContract]
    public class TemplateDetail
    {
        [DataMember]
        public string CONTAINER { get; set; }
        [DataMember]
        public string LOCATION { get; set; }
        [DataMember]
        public string MAPPING_MODE { get; set; }
        /// <summary>
        /// OPERATION_ID is the only non-nullable value member in this type and reads 0 when
        /// omitted.
        /// </summary>
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? PROPERTY_ID { get; set; }
        [DataMember]
        public int? PROPERTY_TYPE { get; set; }
        [DataMember]
        public int? RELATED_PROPERTY_ID { get; set; }
        [DataMember]
        public string SECTION { get; set; }
        [DataMember]
        public int? SL_NO { get; set; }
        [DataMember]
        public int? TEMPLATE_DETAILS_ID { get; set; }
        /// <summary>
        /// templateMoreInfo is a reference and may be null independently of the rest of the row.
        /// </summary>
        [DataMember]
        public TemplateMoreInfo templateMoreInfo { get; set; }
    }
}
