/*
 * Ties a template to an object within a process. Object type, operation and process are required
 * ints, while the object and template identifiers may be null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Template Object Link record (Genealogy).
    /// </summary>
    [DataContract]
    public class TemplateObjectLink
    {
        [DataMember]
        public int? OBJECT_ID { get; set; }
        [DataMember]
        public int OBJECT_TYPE { get; set; }
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int PROCESS_ID { get; set; }
        [DataMember]
        public int? TEMPLATE_ID { get; set; }
    }
}
