/*
 * Names one class, with its CustomCharClassWorkflowLink rows, inside an object link. CLASS_ID is a
 * plain int, so an omitted one arrives as 0, while OPERATION_ID may be null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.CustomProperties
{
    /// <summary>
    /// Custom Char Class Link record (CustomProperties).
    /// </summary>
    [DataContract]
    public class CustomCharClassLink
    {
        [DataMember]
        public int CLASS_ID { get; set; }
        [DataMember]
        public int? OPERATION_ID { get; set; }
        [DataMember]
        public List<CustomCharClassWorkflowLink> workflowClassLink { get; set; }
    }
}
