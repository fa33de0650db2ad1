/*
 * Groups one template's header with its detail rows and a nullable PROCESS_ID;
 * TemplateMasterRequest sends a list of these with a Token.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Master
{
    /// <summary>
    /// Template Master record (Master).
    /// </summary>
    [DataContract]
    public class TemplateMaster
    {
        [DataMember]
        public List<TemplateDetail> templateDetails { get; set; }
        [DataMember]
        public TemplateHeader templateHeader { get; set; }
        [DataMember]
        public int? PROCESS_ID { get; set; }
    }
}
