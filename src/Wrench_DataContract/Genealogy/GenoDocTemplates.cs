/*
 * Links an operation to an optional template identifier; a null TEMPLATE_ID means no template was
 * supplied.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Genealogy
{
    /// <summary>
    /// Geno Doc Templates record (Genealogy).
    /// </summary>
    [DataContract]
    public class GenoDocTemplates
    {
        [DataMember]
        public int OPERATION_ID { get; set; }
        [DataMember]
        public int? TEMPLATE_ID { get; set; }
    }
}
