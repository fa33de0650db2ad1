/*
 * Combines a FileTemplateHeader with an ordered list of fileTemplateDetails entries. The list
 * property has the same name as its element type, which C# allows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Wrench_DataContract.Document
{
    /// <summary>
    /// File Template record (Document).
    /// </summary>
    [DataContract]
    public class FileTemplate
    {
        [DataMember]
        public List<fileTemplateDetails> fileTemplateDetails { get; set; }
        [DataMember]
        public FileTemplateHeader fileTemplateHeader { get; set; }
    }
}
